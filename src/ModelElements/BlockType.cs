/*
 * Block kinds the parser recognises: noType means none seen yet, and Unknown means an unrecognised
 * type line was seen.
 */
namespace SimulinkWebVisu.ModelElements
{
    public enum BlockType
    {
        noType,
        Inport,
        Outport,
        Reference,
        ModelReference,
        Subsystem,
        DiscreteTransferFcn,
        Scope,
        Unknown

    }
}
