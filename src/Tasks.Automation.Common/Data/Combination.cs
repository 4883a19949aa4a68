using System;
using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Tasks.Automation.Common
{
    public class Combination<T> : VIPNativeActivity
    {
        /// <summary>
        /// Returns every combination of combinationLenght items from array, taken from
        /// startingIndex on and kept in input order. For example, [a,b,c] with length 2 gives
        /// [a,b], [a,c] and [b,c].
        /// </summary>
        public static List<List<T>> Combinations(List<T> array, int startingIndex = 0, int combinationLenght = 2)
        {
            List<List<T>> result = new List<List<T>>();
            List<List<T>> combinations;

            if (combinationLenght == 2)
            {
                int counter = 0;

                for (int a1 = startingIndex; a1 < array.Count; a1++)
                {
                    for (int a2 = a1 + 1; a2 < array.Count; a2++)
                    {
                        result.Add(new List<T>());
                        result[counter].Add(array[a1]);
                        // The list holds one item here, so this loop adds array[a2] exactly once.
                        while (result[counter].Count < combinationLenght)
                        {
                            result[counter].Add(array[a2]);
                        }
                        counter++;
                    }
                }
                return result;
            }
            else
            {
                combinations = new List<List<T>>();
                // The bound leaves room for the remaining items. For example, with 4 items and
                // length 3, x runs from 0 to 1.
                for (int x = startingIndex; x < array.Count - combinationLenght + 1; x++)
                {
                    result = Combinations(array, x + 1, combinationLenght - 1);
                    for (int y = 0; y < result.Count; y++)
                    {
                        // Prefixes array[x] to each shorter combination that starts after x.
                        result[y].Insert(0, array[x]);
                    }

                    for (int z = 0; z < result.Count; z++)
                    {
                        combinations.Add(result[z]);
                    }
                }
            }
            return combinations;
        }

        [RequiredArgument]
        public InArgument<List<T>> InputList { get; set; }
        [Description("Length")]
        public InArgument<int> Length { get; set; }

        public OutArgument<List<List<T>>> OutList { get; set; }

        public override void ExecuteActivity(NativeActivityContext context)
        {
            // Lengths of 0 and 1 are rejected. A length above the list size yields an empty
            // result.
            if (Length.Get(context) <= 1)
                throw new Exception("Length should be greater than 1");

            List<List<T>> result = Combinations(InputList.Get(context), 0, Length.Get(context));

            OutList.Set(context, result);
        }

        public override void PostExecute(NativeActivityContext context)
        {
            
        }

        public override void PreExecute(NativeActivityContext context)
        {
        }
    }
}
