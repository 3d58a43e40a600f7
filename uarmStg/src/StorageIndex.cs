using System;
using System.Collections;
using System.Text;

namespace uarm.Stg
{
    /// <summary>
    /// Внутренние индексы
    /// </summary>
    public class StorageIndex
    {
        /// <summary>
        /// Индексируемые поля
        /// </summary>
        private readonly string[] arrIndexFileds;

        /// <summary>
        /// Индекс
        /// </summary>
        private readonly Hashtable htIndex =
            new Hashtable(1000);

        /// <summary>
        /// Создает объект <see cref="StorageIndex"/> c необходимыми настройками
        /// </summary>
        public StorageIndex(params string[] fields)
        {
            // The field names are copied so later changes to the caller's array cannot change how
            // keys are built.
            arrIndexFileds = new string[fields.Length];
            for (int i = 0; i < fields.Length; i++)
            {
                arrIndexFileds[i] = fields[i];
            }
        }

        /// <summary>
        /// Создает ключ индексного элемента.
        /// </summary>
        /// <param name="sa">Атрибуты записи</param>
        /// <returns>Сформированный ключ</returns>
        private string CreateKey(StorageAttributes sa)
        {
            // A key is the values of the indexed fields in declared order, each followed by \x02.
            // For fields A and B with values "1" and "X" the key is "1\x02X\x02".
            StringBuilder sb = new StringBuilder();
            foreach (string t in arrIndexFileds)
            {
                // A field missing from the record is skipped rather than written as empty. Records
                // lacking different fields can therefore produce the same key.
                if (sa.Contains(t))
                {
                    sb.Append(sa[t] + "\x02");
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Удаляет индекс полностью.
        /// </summary>
        public void Clear()
        {
            htIndex.Clear();
        }

        /// <summary>
        /// Заполнение индекса по хранилищу.
        /// </summary>
        /// <param name="stg">Хранилище.</param>
        public void Create(TStorage stg)
        {
            // A null filter asks the storage for all records, so the index is rebuilt over the
            // whole storage.
            string[] keys = stg.find(null); // Все записи
            if (keys != null)
            {
                foreach (string t in keys)
                {
                    StorageAttributes sa;
                    // Each record's attributes are read one by one. The cost grows with the record
                    // count.
                    stg.selectAttributes(t, out sa);

                    AddIndex(sa);
                }
            }
        }

        /// <summary>
        /// Добавление в индекс.
        /// </summary>
        /// <param name="sa">Атрибуты записи.</param>
        public void AddIndex(StorageAttributes sa)
        {
            string key = CreateKey(sa);

            // One key can cover several records. Their RECIDs are kept in a single string joined
            // by \x03.
            if (htIndex.ContainsKey(key))
            {
                string val = (string)htIndex[key];
                // For example, adding RECID 7 to an entry holding "5" gives "5\x037". Adding the
                // same RECID twice stores it twice.
                val = val + '\x03' + sa["RECID"];

                htIndex[key] = val;
            }
            else
            {
                // The first record for a key stores its RECID alone, with no separator.
                htIndex.Add(key, sa["RECID"]);
            }
        }

        /// <summary>
        /// Удаление из индекса.
        /// </summary>
        /// <param name="sa">Атрибуты записи.</param>
        public void DelIndex(StorageAttributes sa)
        {
            // The key must be built from the same field values as when the record was added, or
            // the entry is not found.
            string key = CreateKey(sa);

            if (htIndex.ContainsKey(key))
            {
                string val = (string)htIndex[key];
                if (val != null)
                {
                    // The record is removed by rebuilding the list without it. Every copy of that
                    // RECID is dropped, so duplicates go too.
                    string[] vals = val.Split('\x03');
                    string idrec = sa["RECID"];

                    StringBuilder sb = new StringBuilder();
                    foreach (string t in vals)
                    {
                        if (t != idrec)
                        {
                            if (sb.Length > 0)
                            {
                                sb.Append('\x03');
                            }
                            sb.Append(t);
                        }
                    }

                    // The key is removed when no RECID is left, so GetIndex then returns null.
                    if (sb.Length == 0)
                    {
                        htIndex.Remove(key);
                    }
                    else
                    {
                        htIndex[key] = sb.ToString();
                    }
                }
            }
        }

        /// <summary>
        /// Удаление из индекса всего элемента с ключом, построенным по атрибутам записи.
        /// </summary>
        /// <param name="sa">Атрибуты записи.</param>
        public void DelIndexRow(StorageAttributes sa)
        {
            // The whole entry for the key is removed, together with every record id stored under
            // it.
            string key = CreateKey(sa);
            if (htIndex.ContainsKey(key))
            {
                htIndex.Remove(key);
            }
        }

        /// <summary>
        /// Получение идентификаторов записей по внутренним индексам.
        /// </summary>
        /// <param name="sa">Атрибуты.</param>
        /// <returns>Номера записей для указанных атрибутов</returns>
        public string[] GetIndex(StorageAttributes sa)
        {
            // The result is null when the key is absent, not an empty array.
            string[] ret = null;

            string key = CreateKey(sa);
            if (htIndex.ContainsKey(key))
            {
                string val = (string)htIndex[key];
                if (val != null)
                {
                    // Splitting "5\x037" gives { "5", "7" }. These are the record ids in the order
                    // they were added.
                    ret = val.Split('\x03');
                }
            }

            return ret;
        }
    }
}
