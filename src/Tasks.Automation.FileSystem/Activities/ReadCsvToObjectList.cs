using System;
using System.Activities;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using CsvHelper;
using CsvHelper.Configuration;
using Tasks.Automation.Common;

namespace Tasks.Automation.FileSystem
{
    /// <summary>
    /// Load CSV File into objects based on Mapping Object
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <typeparam name="TMap"></typeparam>
    [Designer(typeof(LoadCsvDesign))]
    public class ReadCsvToObjectList<T, TMap>
        : VIPNativeActivity
        where TMap : ClassMap
    {
        #region children

        [DefaultValue(null)]
        private Collection<Activity> _children;

        [Browsable(false)]
        public Collection<Activity> Children
        {
            get
            {
                // Created lazily, so Children is never null for the designer or for CacheMetadata.
                return this._children ?? (this._children = new Collection<Activity>());
            }
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            // Children must be declared here, or the runtime refuses to schedule them.
            metadata.SetChildrenCollection(this.Children);
            base.CacheMetadata(metadata);
        }

        #endregion

        private TextReader reader { get; set; }

        /// <summary>
        /// Full path to the CSV file
        /// </summary>
        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<string> CsvFilePath { get; set; }

        /// <summary>
        /// Choose string separator in Csv File (Default is ",")
        /// </summary>
        [Category("Input Properties")]
        public InArgument<string> Separator { get; set; }

        /// <summary>
        /// Loaded custom delegate objects
        /// </summary>
        [Category("Output Properties")]
        public OutArgument<IEnumerable<T>> OutItems { get; set; }

        /// <summary>
        /// Executes this instance.
        /// </summary>
        public override void ExecuteActivity(NativeActivityContext context)
        {
            // A null or empty separator falls back to a comma, and the default is written back
            // into the argument.
            if (string.IsNullOrEmpty(Separator.Get(context)))
            {
                Separator.Set(context, ",");
            }

            reader = File.OpenText(CsvFilePath.Get(context));

            CsvReader csv = new CsvReader(reader);

            csv.Configuration.Delimiter = Separator.Get(context);

            csv.Configuration.IgnoreBlankLines = true;

            csv.Configuration.RegisterClassMap<TMap>();

            IEnumerable<T> records;
            try
            {
                // ToList reads every row now, while the file is open. GetRecords is lazy, so
                // deferred enumeration would run after CloseReader.
                records = csv.GetRecords<T>().ToList();
            }
            catch
            {
                // A parse error closes the file, and the bare throw keeps the original stack
                // trace.
                CloseReader();
                throw;
            }

            OutItems.Set(context, records);

            // Children run one at a time from index 0, and the file stays open until the last one
            // completes or one faults.
            CallInnerActivities(context, 0);
        }

        public override void PreExecute(NativeActivityContext context)
        {
        }

        public override void PostExecute(NativeActivityContext context)
        {
        }

        private void CallInnerActivities(NativeActivityContext context, int activityCounter)
        {
            if (activityCounter < Children.Count)
            {
                context.ScheduleActivity(Children[activityCounter], OnActivityCompleted, OnActivityFaulted);
            }
            else
            {
                // Past the last child means the run is over, so the file is closed here.
                CloseReader();
            }
        }

        private void OnActivityFaulted(
            NativeActivityFaultContext faultContext, Exception propagatedException, ActivityInstance propagatedFrom)
        {
            CloseReader();
        }

        private void OnActivityCompleted(NativeActivityContext context, ActivityInstance completedInstance)
        {
            // The next index comes from the completed child's position, the first match of IndexOf
            // in Children.
            CallInnerActivities(context, Children.IndexOf(completedInstance.Activity) + 1);
        }

        private void CloseReader()
        {
            if (this.reader != null)
            {
                this.reader.Close();
            }
        }
    }
}
