namespace Circuit {
    /// <summary>
    /// Flag bits an element keeps in its dump's flags field.
    /// </summary>
    public static class ElementFlags {
        public const int FLAG_SHOWCURRENT = 1;

        /// <summary>
        /// The bits of flags that are set in mask.
        /// </summary>
        public static int flagsi(int flags, int mask) => flags & mask;
    }
}
