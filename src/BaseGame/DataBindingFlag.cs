namespace BaseGame
{
    /// <summary>
    /// ONE: the destination follows the source. TWO: each follows the other. LINK_BINDER: the
    /// destination is a binding property that is linked to the source.
    /// </summary>
    public enum DataBindingFlag
    {
        ONE,
        TWO,
        LINK_BINDER
    }
}
