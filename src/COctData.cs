namespace RENVOTIX
{
    /// <summary>
    /// The abstract class form of IOctData.
    /// </summary>
    public abstract class COctData : IOctData
    {
        public abstract void MarshalAllFields(COctStream os);
        public abstract void Unmarshal(COctStream os);
    }
}
