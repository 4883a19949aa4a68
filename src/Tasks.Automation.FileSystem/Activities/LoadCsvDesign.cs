namespace Tasks.Automation.FileSystem
{
    /// <summary>
    /// Designer of ReadCsvToObjectList (a WPF activity designer in the workflow designer; not rebuilt here)
    /// </summary>
    public class LoadCsvDesign
    {
    }
}
