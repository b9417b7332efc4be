namespace Common
{
    /// <summary>What a post does with the DataSet it is given.</summary>
    public enum EntryEnum
    {
        New,
        Add,
        Insert,
        INSERT,
        Create,
        Modify,
        Modified,
        Edit,
        Update,
        Delete,
        Data,
        Search,
        Normal
    }

    /// <summary>The kind of database that a connection goes to.</summary>
    public enum DatabaseTypeEnum
    {
        SqlBase,
        Oracle
    }
}
