using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

using uarm.Common.Tools;

namespace uarm.Stg
{
    /// <summary>
    /// Типы полей в отчете.
    /// </summary>
    public enum FieldType
    {
        /// <summary>
        /// Unknown is returned for fields that have no entry in the column description table.
        /// </summary>
        Unknown = 0,
        String,
        Int,
        Summa,
        Date,
        Time,
        ED,
        State,
        Source,
        Control,
        User,
    }

    /// <summary>
    /// Атрибуты записи с расширенными наборами.
    /// 
    /// </summary>
    public class StorageAttributes : Attributes, IComparable
    {
        /// <summary>
        /// Атрибут RECID (тип хранения long, строковое представление #)
        /// -- идентификатор записи в хранилище
        /// </summary>
        public const string AN_REC_ID = "RECID";

        /// <summary>
        /// Атрибут TIMESTAMP (тип хранения DateTime, строковое представление yyyyMMdd:HHmmss)
        /// -- время помещения нового документа в хранилище
        /// </summary>
        public const string AN_TIMESTAMP = "TIMESTAMP";

        /// <summary>
        /// Атрибут EDNO (тип хранения int, строковое представление 0000000000) 
        /// -- номер документа
        /// </summary>
        public const string AN_ED_NO = "EDNO";

        /// <summary>
        /// Атрибут EDDATE (тип хранения DateTime, строковое представление yyyy-MM--dd)
        /// -- дата регистрации документа
        /// </summary>
        public const string AN_ED_DATE = "EDDATE";

        /// <summary>
        /// Атрибут EDDAUTHOR (тип хранения string, строковое представление xx)
        /// -- УИС документа
        /// </summary>
        public const string AN_ED_AUTHOR = "EDAUTHOR";

        /// <summary>
        /// Атрибут EDSUM (тип хранения long, строковое представление 0000.00) 
        /// -- сумма документа
        /// </summary>
        public const string AN_ED_SUM = "EDSUM";

        /// <summary>
        /// Атрибут EDTYPE (код вида ЭД) -- тип ЭД
        /// </summary>
        public const string AN_ED_TYPE = "EDTYPE";

        /// <summary>
        /// Атрибут STATE (целое) -- состояние
        /// </summary>
        public const string AN_STATE = "STATE";

        /// <summary>
        /// Атрибут FILENAME (имя файла) -- имя файла
        /// </summary>
        public const string AN_FILENAME = "FILENAME";

        /// <summary>
        /// Атрибут USERNAME (имя пользователя) -- имя пользователя
        /// </summary>
        public const string AN_USERNAME = "USERNAME";

        /// <summary>
        /// Атрибут MESSAGEID -- идентификатор пакета
        /// </summary>
        public const string AN_MESS_ID = "MESSAGEID";

        /// <summary>
        /// Атрибут APPMESSAGEID -- идентификатор пакета уровня сертификата
        /// </summary>
        public const string AN_APP_MESS_ID = "APPMESSAGEID";

        /// <summary>
        /// Атрибут REFMESSAGEID -- идентификатор начального передаваемого пакета
        /// </summary>
        public const string AN_REF_MESS_ID = "REFMESSAGEID";

        /// <summary>
        /// Атрибут SNDTIME -- время отправления пакета
        /// </summary>
        public const string AN_SND_TIME = "SNDTIME";

        /// <summary>
        /// Атрибут RCVTIME -- время получения пакета
        /// </summary>
        public const string AN_RCV_TIME = "RCVTIME";

        /// <summary>
        /// Атрибут ACPTIME -- время обработки пакета
        /// </summary>
        public const string AN_ACP_TIME = "ACPTIME";

        /// <summary>
        /// Атрибут REASON -- причина
        /// </summary>
        public const string AN_REASON = "REASON";

        /// <summary>
        /// Атрибут KA -- корреспондент
        /// </summary>
        public const string AN_KA = "KA";

        /// <summary>
        /// AN_CONTROL -- признак передачи пакета на контроль
        /// </summary>
        public const string AN_CONTROL = "CONTROL";

        /// <summary>
        /// AN_PACKET_ID -- идентифмкатор объединенного (многочастного) пакета
        /// </summary>
        public const string AN_PACKET_ID = "PACKETID";

        /// <summary>
        /// AN_INITIAL_ED -- пакет является ответным на первоначальный ЭД
        /// </summary>
        public const string AN_INITIAL_ED = "INITIALED";

        /// <summary>
        /// AN_EDREF_ID -- полная ссылка на содержимое пакета
        /// </summary>
        public const string AN_EDREF_ID = "EDREFID";

        /// <summary>
        /// AN_SOURCE -- отправитель
        /// </summary>
        public const string AN_SOURCE = "SOURCE";
        /// <summary>
        /// AN_LOGFILENAME -- имя ззаписи каталога с описанием ошибок
        /// </summary>
        public const string AN_LOGFILENAME = "LOGFILENAME";

        /// <summary>
        /// AN_PARTINFO -- вспомогательная информация о части
        /// </summary>
        public const string AN_PARTINFO = "PARTINFO";

        /// <summary>
        /// AN_NSI -- признак необходимости синхронизации со справочником
        /// </summary>
        public const string AN_NSI = "NSI";

        /// <summary>
        /// Атрибут RESPONSE(ответный пакет документов) -- ссылка на сформированные минимально необходимые ответные документы
        /// </summary>
        public const string AN_RESPONSE = "RESPONSE";

        /// <summary>
        /// Атрибут NICKNAME (никнейм пользователя) -- псевдоним
        /// </summary>
        public const string AN_NICK = "NICKNAME";

        /// <summary>
        /// Атрибут FULLNAME (полное имя пользователя) -- полное имя
        /// </summary>
        public const string AN_FULL = "FULLNAME";

        /// <summary>
        /// Атрибут ROLE (код роли пользователя) -- роль пользователя
        /// </summary>
        public const string AN_ROLE = "ROLE";

        /// <summary>
        /// Атрибут LASTACCESS (время последнего входа пользователя) -- дата и время последнего входа в систему
        /// </summary>
        public const string AN_LASTACC = "LASTACCESS";

        /// <summary>
        /// Атрибут LASTCHANGE (время последней смены пароля пользователя) -- дата и время последней смены пароля
        /// </summary>
        public const string AN_LASTCHG = "LASTCHANGE";


        /// <summary>
        /// Атрибут HASH (хэш пароля пользователя) -- хэш пароля
        /// </summary>
        public const string AN_HASH = "HASH";

        /// <summary>
        /// Holds the display settings of one known attribute: caption, alignment in a Windows Forms
        /// view, and field type.
        /// </summary>
        private class ColumnDescription
        {
            public ColumnDescription(string description, 
                                     HorizontalAlignment horizontal_alignment,
                                     FieldType field_type)
            {
                Description = description;
                HorizontalAlignment = horizontal_alignment;
                FieldType = field_type;
            }

            public string Description { get; }

            public HorizontalAlignment HorizontalAlignment { get; }

            public FieldType FieldType { get; }
        }

        /// <summary>
        /// The keys must match the AN_ attribute constants. Attributes without an entry, such as
        /// HASH or ROLE, fall back to the defaults in the Get methods below.
        /// </summary>
        private static readonly Dictionary<string, ColumnDescription> _columnDescriptions = new Dictionary<string, ColumnDescription>()
        {
            {
                "RECID",
                new ColumnDescription(
                    "Идентификатор записи",
                    HorizontalAlignment.Left,
                    FieldType.Int)
            },
            {
                "TIMESTAMP",
                new ColumnDescription(
                    "Время помещения в хранилище",
                    HorizontalAlignment.Left,
                    FieldType.Time)
            },
            {
                "EDNO",
                new ColumnDescription(
                    "Номер ЭС",
                    HorizontalAlignment.Right,
                    FieldType.Int)
            },
            {
                "EDDATE",
                new ColumnDescription(
                    "Дата ЭС",
                    HorizontalAlignment.Center,
                    FieldType.Date)
            },
            {
                "EDAUTHOR",
                new ColumnDescription(
                    "УИС ЭС",
                    HorizontalAlignment.Left,
                    FieldType.String)
            },
            {
                "EDSUM",
                new ColumnDescription(
                    "Сумма ЭС",
                    HorizontalAlignment.Right,
                    FieldType.Summa)
            },
            {
                "EDTYPE",
                new ColumnDescription(
                    "Тип",
                    HorizontalAlignment.Left,
                    FieldType.ED)
            },
            {
                "STATE",
                new ColumnDescription(
                    "Состояние",
                    HorizontalAlignment.Left,
                    FieldType.State)
            },
            {
                "FILENAME",
                new ColumnDescription(
                    "Имя файла",
                    HorizontalAlignment.Left,
                    FieldType.String)
            },
            {
                "MESSAGEID",
                new ColumnDescription(
                    "Идентификатор сообщения",
                    HorizontalAlignment.Left,
                    FieldType.String)
            },
            {
                "APPMESSAGEID",
                new ColumnDescription(
                    "Прикладной идентификатор",
                    HorizontalAlignment.Left,
                    FieldType.String)
            },
            {
                "REFMESSAGEID",
                new ColumnDescription(
                    "Идентификатор исходного сообщения",
                    HorizontalAlignment.Left,
                    FieldType.String)
            },
            {
                "SNDTIME",
                new ColumnDescription(
                    "Время отправки",
                    HorizontalAlignment.Center,
                    FieldType.Time)
            },
            {
                "RCVTIME",
                new ColumnDescription(
                    "Время приема",
                    HorizontalAlignment.Center,
                    FieldType.Time)
            },
            {
                "ACPTIME",
                new ColumnDescription(
                    "Время обработки",
                    HorizontalAlignment.Left,
                    FieldType.Time)
            },
            {
                "REASON",
                new ColumnDescription(
                    "Причина",
                    HorizontalAlignment.Left,
                    FieldType.String)
            },
            {
                "KA",
                new ColumnDescription(
                    "КА",
                    HorizontalAlignment.Left,
                    FieldType.String)
            },
            {
                "CONTROL",
                new ColumnDescription(
                    "Признак передачи на контроль",
                    HorizontalAlignment.Left,
                    FieldType.Control)
            },
            {
                "PACKETID",
                new ColumnDescription(
                    "Идентификатор пакета",
                    HorizontalAlignment.Right,
                    FieldType.String)
            },
            {
                "SOURCE",
                new ColumnDescription(
                    "Отправитель",
                    HorizontalAlignment.Left,
                    FieldType.Source)
            },
            {
                "LOGFILENAME",
                new ColumnDescription(
                    "Имя файла с описанием ошибок валидации и лог. контроля",
                    HorizontalAlignment.Left,
                    FieldType.String)
            },
            {
                "PARTINFO",
                new ColumnDescription(
                    "Информация о части",
                    HorizontalAlignment.Left,
                    FieldType.String)
            },
            {
                "USERNAME",
                new ColumnDescription(
                    "Имя пользователя",
                    HorizontalAlignment.Left,
                    FieldType.User)
            }
        };

        /// <summary>
        /// Получает описание поля.
        /// </summary>
        /// <param name="strFieldName">Имя поля</param>
        /// <returns></returns>
        public static string GetFieldDescription(string strFieldName)
        {
            // An unknown name yields a fixed caption rather than an exception. A null name still
            // throws from Dictionary.
            return _columnDescriptions.TryGetValue(strFieldName, out var column_description)
                ? column_description.Description
                : "Неизвестное поле";
        }

        /// <summary>
        /// Получает выравнивание для поля
        /// </summary>
        /// <param name="strFieldName">Имя поля</param>
        /// <returns></returns>
        public static HorizontalAlignment GetFieldAlignment(string strFieldName)
        {
            // Unknown fields are left-aligned.
            return _columnDescriptions.TryGetValue(strFieldName, out var column_description)
                ? column_description.HorizontalAlignment
                : HorizontalAlignment.Left;
        }

        /// <summary>
        /// Получает тип для поля
        /// </summary>
        /// <param name="strFieldName">Имя поля</param>
        /// <returns></returns>
        public static FieldType GetFieldType(string strFieldName)
        {
            // Unknown fields get FieldType.Unknown.
            return _columnDescriptions.TryGetValue(strFieldName, out var column_description)
                ? column_description.FieldType
                : FieldType.Unknown;
        }

        #region Конструкторы.

        /// <summary>
        /// Создает новый объект <see cref="Attributes"/> 
        /// без атрибутов.
        /// </summary>
        public StorageAttributes() : base(null)
        {
            // Every record made this way has a RECID attribute, even if it is empty.
            this[AN_REC_ID] = "";
        }

        /// <summary>
        /// Создает новый объект <see cref="Attributes"/> и
        /// устанавливает все атрибуты равными соответствующим из <paramref name="attr"/>
        /// </summary>
        /// <param name="attr">Требуемые атрибуты</param>
        /// <seealso cref="Attributes(Attributes)"/>
        public StorageAttributes(Attributes attr) : base(attr)
        {
            // No RECID is added here. It exists only if attr already has one.
            ;
        }

        /// <summary>
        /// Создает атрибуты с установленными в записи именами атрибутов
        /// </summary>
        /// <param name="names">Имена атрибутов</param>
        public StorageAttributes(params string[] names) : this()
        {
            // Chaining to this() means RECID is present before the named attributes are added.
            foreach (string n in names)
            {
                this[n] = "";
            }
        }

        /// <summary>
        /// Создает атрибуты с соответствующим хранилищу количеством атрибутов.
        /// </summary>
        public StorageAttributes(StorageDescription sd) : base(null)
        {
            // This constructor does not add RECID. The storage description's columns decide which
            // attributes exist, and a null description gives an empty set.
            if (sd != null && sd.Columns != null)
            {
                foreach (StorageDescription.StorageColumnDescription col in sd.Columns)
                {
                    this[col.Name] = "";
                }
            }
        }

        #endregion

        /// <summary>
        /// Возвращает (переопределяет) идентификатор записи
        /// </summary>
        public int RecID
        {
            get
            {
                // An empty RECID string makes Convert.ToInt32 throw a FormatException. A null one
                // gives 0.
                return Convert.ToInt32(this[AN_REC_ID]);
            }

            set
            {
                this[AN_REC_ID] = value.ToString();
            }
        }

        /// <summary>
        /// Время создания записи
        /// </summary>
        public DateTime TimeStamp
        {
            get
            {
                try
                {
                    // The format must match the setter exactly, for example "20240131:154500". Any
                    // other text reads as DateTime.MinValue.
                    return DateTime.ParseExact(this[AN_TIMESTAMP], "yyyyMMdd:HHmmss",
                                              null);
                }
                catch (Exception)
                {
                    return DateTime.MinValue;
                }
            }

            set
            {
                this[AN_TIMESTAMP] = value.ToString("yyyyMMdd:HHmmss");
            }
        }

        /// <summary>
        /// Тип ЭД
        /// </summary>
        public int DocType
        {
            get
            {
                int ret;

                // A missing or non-numeric type reads as 0, since TryParse leaves ret at 0 when it
                // fails.
                int.TryParse(this[AN_ED_TYPE], out ret);
                return ret;
            }

            set
            {
                this[AN_ED_TYPE] = value.ToString();
            }
        }

        /// <summary>
        /// Состояние документа
        /// </summary>
        public int State
        {
            get
            {
                string val = this[AN_STATE];
                // A null or empty state reads as 0. Non-numeric text throws a FormatException.
                return string.IsNullOrEmpty(val) ? 0 : Convert.ToInt32(val);
            }

            set
            {
                this[AN_STATE] = value.ToString();
            }
        }


        /// <summary>
        /// Возвращает имя файла.
        /// Использовать без лишней необходимости!
        /// </summary>
        public string FileName
        {
            get
            {
                return this[AN_FILENAME];
            }

            set
            {
                this[AN_FILENAME] = value;
            }
        }

        /// <summary>
        /// Возвращает имя пользователя.
        /// </summary>
        public string UserName
        {
            get
            {
                return this[AN_USERNAME];
            }

            set
            {
                this[AN_USERNAME] = value;
            }
        }

        /// <summary>
        /// Возвращает номер документа
        /// </summary>
        public string EDNo
        {
            get
            {
                return this[AN_ED_NO];
            }

            set
            {
                this[AN_ED_NO] = value;
            }
        }

        /// <summary>
        /// Возвращает дату документа
        /// </summary>
        public string EDDate
        {
            get
            {
                return this[AN_ED_DATE];
            }

            set
            {
                this[AN_ED_DATE] = value;
            }
        }

        /// <summary>
        /// Возвращает сумму в текстовом виде.
        /// Сумма в атрибутах хранится в виде целого значения в копейках/центах. 
        /// Этот метод возвращает значение в виде N-MK, где N -- целая 
        /// часть значения, MK -- дробная часть.
        /// </summary>
        public string EDSumText
        {
            get
            {
                // The amount is stored as an integer count of minor units, and surrounding spaces
                // are trimmed.
                string sum = this[AN_ED_SUM]?.Trim();

                if (!string.IsNullOrEmpty(sum))
                {
                    if (sum.Length < 3)
                    {   // Чтобы в целой части была хотя бы одна цифра.
                        // For example, "5" becomes "005" and then "0-05", while "12345" becomes
                        // "123-45".
                        sum = sum.PadLeft(3, '0');
                    }

                    // The separator is always placed before the last two digits.
                    sum = sum.Insert(sum.Length - 2, "-");
                }

                return sum;
            }
        }

        /// <summary>
        /// Возвращает (переопределяет) идентификатор запаковки
        /// </summary>
        public string PacketID
        {
            get
            {
                return this[AN_PACKET_ID];
            }

            set
            {
                this[AN_PACKET_ID] = value;
            }
        }

        /// <summary>
        /// Возвращает (переопределяет) ответный пакет, 
        /// т.е. имя файла документа, содержащего ответной 
        /// передачи на исходную.
        /// </summary>
        public string Response
        {
            get
            {
                return this[AN_RESPONSE];
            }

            set
            {
                this[AN_RESPONSE] = value;
            }
        }

        /// <summary>
        /// Полностью переопределяет атрибуты для атрибутов
        /// содержащихся в <paramref name="a2"/>
        /// </summary>
        /// <param name="a1">Исходные атрибуты</param>
        /// <param name="a2">Атрибуты для переопределения</param>
        /// <returns>Атрибуты с переопределенными значениями</returns>
        public static StorageAttributes operator |(StorageAttributes a1, Attributes a2)
        {
            // The result starts as a copy of a1. Only keys already in a1 are overwritten from a2,
            // and keys found only in a2 are ignored.
            StorageAttributes ret = new StorageAttributes(a1);
            foreach (DictionaryEntry entry in a1.Dictionary)
            {
                if (a2.Contains((string)entry.Key))
                {
                    ret[(string)entry.Key] = a2[(string)entry.Key];
                }
            }

            return ret;
        }

        /// <summary>
        /// Сравнивает по RECID
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public int CompareTo(Object obj)
        {
            // obj must be a StorageAttributes. Any other type throws an InvalidCastException, and
            // null throws a NullReferenceException.
            StorageAttributes sa2 = (StorageAttributes)obj;
            // The comparison uses the RecID property, so a record with an empty RECID throws
            // during sorting.
            if (RecID < sa2.RecID)
            {
                return -1;
            }

            if (RecID > sa2.RecID)
            {
                return 1;
            }

            return 0;
        }
    }
}
