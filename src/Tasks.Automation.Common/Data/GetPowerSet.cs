using System;
using System.Activities;
using System.Collections.Generic;
using System.Linq;

namespace Tasks.Automation.Common
{
    public class GetPowerSet<T> : VIPNativeActivity
    {
        [RequiredArgument]
        public InArgument<List<T>> InputList { get; set; }
      
        public OutArgument<List<List<T>>> OutList { get; set; }


        public override void ExecuteActivity(NativeActivityContext context)
        {

            var result = PowerSetBuilder(InputList.Get(context)).ToList();
            
            OutList.Set(context, result);
        }

        public List<List<T>> PowerSetBuilder<T>(List<T> list)
        {
            // Each mask m from 0 to 2^Count-1 keeps list[i] where bit i is set. For [a,b,c], m=5
            // (binary 101) gives [a,c]; m=0 gives the empty subset first. Count must stay below 31
            // for the shift.
            var result = from m in Enumerable.Range(0, 1 << list.Count).ToList()
                         select
                             from i in Enumerable.Range(0, list.Count).ToList()
                             where (m & (1 << i)) != 0
                             select list[i];
            // Each deferred subset query is copied into a concrete list, keeping input order.
            List<List<T>> lstlist = new List<List<T>>();
            foreach( var item in result)
            {
                List<T> innerlist = new List<T>();
                lstlist.Add(innerlist);
                foreach (var item1 in item)
                {
                    innerlist.Add(item1);
                }
            }
            return lstlist;
        }

        public override void PostExecute(NativeActivityContext context)
        {
        }

        public override void PreExecute(NativeActivityContext context)
        {
        }

    }
}
