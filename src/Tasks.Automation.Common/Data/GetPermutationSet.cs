using System;
using System.Activities;
using System.Collections.Generic;
using System.Linq;

namespace Tasks.Automation.Common
{
    public class GetPermutationSet<T> : VIPNativeActivity
    {
        /// <summary>
        /// Builds ordered arrangements of length items. Contains skips elements equal to ones
        /// already chosen, so equal elements never appear together. For example, [1,2,3] with
        /// length 2 gives 6 lists.
        /// </summary>
        private static List<List<T>> GetPermutations<T>(IEnumerable<T> list, int length)
        {
            if (length == 1) return list.Select(t => new List<T>() { t }).ToList();

            // Each shorter arrangement is extended by every element it does not already contain.
            var permutations = GetPermutations(list, length - 1).
                              SelectMany(t => list.Where(e => !t.Contains(e)),
                                         (t1, t2) => t1.Concat(new T[] { t2 }));

            List<List<T>> listOflist = new List<List<T>>();

            foreach (var item in permutations)
            {
                List<T> innerlist = new List<T>();
                listOflist.Add(innerlist);
                foreach (var item1 in item)
                {
                    innerlist.Add(item1);
                }
            }

            return listOflist;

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
