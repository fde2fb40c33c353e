namespace Circuit {
    /// <summary>
    /// What analysis knows of one matrix row: whether its left side or right side change each step.
    /// </summary>
    public class RowInfo {
        public bool lsChanges;
        public bool rsChanges;
    }
}
