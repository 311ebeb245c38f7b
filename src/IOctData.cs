namespace RENVOTIX
{
    /// <summary>
    /// An object that writes its own fields to a stream and reads them back.
    /// </summary>
    public interface IOctData
    {
        void MarshalAllFields(COctStream os);
        void Unmarshal(COctStream os);
    }
}
