namespace obveza.Tools
{
    /// <summary>
    /// TryToRegister returns false when another copy has already registered the same name.
    /// </summary>
    public interface ISingleApplicationRegistrator
    {
        bool TryToRegister(string productName);
        void Unregister();
    }
}
