namespace Tasks.Automation.Database
{
    /// <summary>
    /// Designer of LoadDataReader (a WPF ActivityDesigner in the designer build; WPF designers are not built here).
    /// </summary>
    public class LoadDataReaderDesign
    {
    }
}
