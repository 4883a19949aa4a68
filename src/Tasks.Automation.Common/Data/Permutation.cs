using System;
using System.Activities;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Tasks.Automation.Common
{
    public class Permutation<T> : VIPNativeActivity
    {
        /// <summary>
        /// Yields ordered arrangements, excluding by position rather than by value, so equal
        /// elements can both appear. For example, [a,a] with length 2 yields [a,a] twice.
        /// </summary>
        private static IEnumerable<IEnumerable<T>> GetPermutations<T>(IEnumerable<T> items, int count)
        {
            int i = 0;
            foreach (var item in items)
            {
                if (count == 1)
                    yield return new T[] { item };
                else
                {
                    // The filter reads i when the inner sequence is enumerated, which happens
                    // before ++i. Deferring that enumeration would skip the wrong position.
                    foreach (var result in GetPermutations(items.Where((other, position) => position != i), count - 1))
                        yield return new T[] { item }.Concat(result);
                }

                ++i;
            }
        }

        [RequiredArgument]
        public InArgument<List<T>> InputList { get; set; }
        public InArgument<int> Length { get; set; }


        public OutArgument<List<List<T>>> OutList { get; set; }


        public override void ExecuteActivity(NativeActivityContext context)
        {
            // Lengths of 0 and 1 are rejected.
            if (Length.Get(context) <= 1) throw new Exception("Length should be greater than 1");

            var result = GetPermutations(InputList.Get(context), Length.Get(context));

            List<List<T>> lstlist = new List<List<T>>();


            // Copies each lazily built sequence into a concrete list while i still matches.
            foreach (var item in result)
            {
                List<T> innerlist = new List<T>();
                lstlist.Add(innerlist);
                foreach (var item1 in item)
                {
                    innerlist.Add(item1);
                }
            }

            OutList.Set(context, lstlist);
        }

        public override void PostExecute(NativeActivityContext context)
        {
        }

        public override void PreExecute(NativeActivityContext context)
        {
        }
    }
}
