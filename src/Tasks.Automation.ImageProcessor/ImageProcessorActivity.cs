using ImageProcessor;
using System;
using System.Activities;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using Tasks.Automation.Common;

namespace Tasks.Automation.ImageProcessor
{
	/// <summary>
	/// Loads an image and runs the child activities in order against it. The factory is disposed
	/// after the last child, or as soon as a child faults.
	/// </summary>
	public class ImageProcessorActivity : VIPNativeActivity
	{
		[DefaultValue(null)]
		private Collection<Activity> _children;

		[RequiredArgument]
		public InArgument<string> FilePath { get; set; }


		public OutArgument<ImageFactory> ImageFactory { get; set; }

		/// <summary>
		/// This value is fixed at design time and passed to the ImageFactory constructor, so EXIF
		/// metadata is kept when the image is saved.
		/// </summary>
		public bool PreserveExifData { get; set; }

		public Collection<Activity> Children
		{
			get
			{
				return _children ?? (_children = new Collection<Activity>());
			}
		}

		protected override void CacheMetadata(NativeActivityMetadata metadata)
		{
			metadata.SetChildrenCollection(Children);
			base.CacheMetadata(metadata);
		}

		public override void ExecuteActivity(NativeActivityContext context)
		{
			// Checked first so the error names the missing path.
			if (!File.Exists(this.FilePath.Get(context)))
			{
				throw new Exception(string.Format("File at path '{0}' doesn't exists", this.FilePath.Get(context)));
			}

			var factory = new ImageFactory(PreserveExifData);
			this.ImageFactory.Set(context, factory.Load(this.FilePath.Get(context)));
			
			// With no children, the factory is disposed right away.
			ScheduleActivities(context, 0);
		}

		private void ScheduleActivities(NativeActivityContext context, int activityCounter)
		{
			if (activityCounter < Children.Count)
			{
				context.ScheduleActivity(Children[activityCounter], OnActivityCompleted, OnActivityFaulted);
			}
			else
			{
				DisposeImageFactory(context);
			}
		}

		private void OnActivityFaulted(NativeActivityFaultContext faultContext, Exception propagatedException, ActivityInstance propagatedFrom)
		{
			// The fault is not marked handled, so the child's exception still propagates after
			// disposal.
			DisposeImageFactory(faultContext);
		}

		private void OnActivityCompleted(NativeActivityContext context, ActivityInstance completedInstance)
		{
			// The next index comes from the completed child's position in Children.
			ScheduleActivities(context, Children.IndexOf(completedInstance.Activity) + 1);
		}

		private void DisposeImageFactory(NativeActivityContext context)
		{
			var imageFactory = this.ImageFactory.Get(context);
			if (imageFactory != null)
			{
				imageFactory.Dispose();
			}
		}

		public override void PreExecute(NativeActivityContext context)
		{
		}

		public override void PostExecute(NativeActivityContext context)
		{
		}
	}
}
