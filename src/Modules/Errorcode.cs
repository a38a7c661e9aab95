/*
 * Step results; NoError lets the next step run, any other value ends the chain.
 */
namespace SimulinkWebVisu.Modules
{
    public enum Errorcode
    {
        FileNotExists,
        FileWrongType,
        NoError,
        NoNameInModel,
        NoSystemsInModel,
        SvgEditNotRun,
        NoEndOfSystemPart
    }
}
