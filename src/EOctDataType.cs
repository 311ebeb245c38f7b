namespace RENVOTIX
{
    /// <summary>
    /// The kind of value a marshal writes.
    /// </summary>
    public enum EOctDataType
    {
        BOOL,
        INT8,
        UINT8,
        INT16,
        UINT16,
        INT32,
        UINT32,
        INT64,
        UINT64,
        FLOAT,
        DOUBLE,
        STRING,
        ENUM,
        KV,
        DKV,
        DATA,
        OBJECT,
    }
}
