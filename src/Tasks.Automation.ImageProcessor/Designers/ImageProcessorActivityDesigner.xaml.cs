using System.Windows;
using System.Activities.Presentation;

namespace Tasks.Automation.ImageProcessor.Designers
{
	public partial class ImageProcessorActivityDesigner : ActivityDesigner
	{
		public ImageProcessorActivityDesigner()
		{
			// Loads the XAML-defined layout; without it the designer renders nothing.
			InitializeComponent();
		}
	}
}
