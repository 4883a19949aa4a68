// Stand-in for NDesk.Options (not served): the served Mono.Options has the same OptionSet.
namespace NDesk.Options
{
    public class OptionSet : Mono.Options.OptionSet
    {
    }
}
