namespace uarm.Gate
{
    /// <summary>
    /// Тип обработчика в точке интерфейса
    /// </summary>
    public enum GateComponentType
    {
        Unknown = 0,
        /// <summary>
        /// Snd is the sender side.
        /// </summary>
        Snd = 1, // --> отправитель
        /// <summary>
        /// Rcv is the receiving side.
        /// </summary>
        Rcv = 2  // --> потребитель
    }
}
