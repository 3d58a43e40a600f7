namespace uarm.Stg
{
    /// <summary>
    /// Коды ошибок хранилища для реализаций (значения TStorage.E_*).
    /// </summary>
    public static class StorageError
    {
        /// <summary>Запись не найдена (TStorage.E_RECORD_NOT_FOUND)</summary>
        public const int ST_NODATA = 4;
    }
}
