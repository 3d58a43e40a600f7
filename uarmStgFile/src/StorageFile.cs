/*
 * Keeps a table of record attributes in memory and stores each record's payload in its own file in
 * one directory. The table is written as XML to "<NickName>.rec" and each payload goes to
 * "<NickName><RECID as 8 digits>.dat". Every public operation takes lockThis and calls CheckInit,
 * which starts the storage on first use. Changes go through OnChanged, which queues an event and
 * sets Modified. A background thread started by init saves the table once it has been modified and
 * then left unchanged for about two seconds, and it also fires the queued events; done stops that
 * thread and saves one last time.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Threading;

using uarm.Common.Tools;

using obveza.Tools;
using obveza.Logs;

namespace uarm.Stg.File
{
  public class StorageFile : TStorage
  {
    /// <summary>
    /// Template for every new or loaded record. Load copies only the attribute names that already
    /// exist in this set.
    /// </summary>
    private readonly StorageAttributes attrDefault;

    /// <summary>
    /// Highest RECID handed out so far. Load sets it to the largest RECID in the file, and clear
    /// does not reset it, so IDs keep growing after a clear.
    /// </summary>
    private int nSequence;

    protected string strStorageDir;

    private Thread         thrStorage;
    /// <summary>
    /// Marked volatile so the background loop sees the flag that done sets from another thread.
    /// </summary>
    private volatile Boolean     bTerminate;
    
    /// <summary>
    /// The constructors differ only in how the default attribute set is built: empty, from a list
    /// of names, or from the storage description.
    /// </summary>
    protected StorageFile( string strName ) : base(strName) 
    {
      this.attrDefault = new StorageAttributes();
    }
    
    protected StorageFile( string strName, params string[] strAttrNames ) : base( strName ) 
    {
      this.attrDefault = new StorageAttributes( strAttrNames );
    }
    
    public StorageFile( StorageDescription sd ) : base( sd ) 
    {
      this.attrDefault = new StorageAttributes( sd );
    }

    /// <summary>
    /// Loads the table and starts the background thread. An error while loading is logged and
    /// thrown on, and the storage stays uninited, so an empty table never replaces the file.
    /// </summary>
    public override void init() 
    {
      this.strStorageDir = stgDesc.Dir;
      
      try {
        // Indexes are emptied before Load fills them again, so calling init a second time does not
        // add duplicate entries.
        if ( this.arrIndexes != null && arrIndexes.Count > 0 ) {
          foreach ( StorageIndex idx in this.arrIndexes ) {
            idx.Clear(); 
          }
        }
        
        if ( ! Directory.Exists( this.strStorageDir ) ) {
          Directory.CreateDirectory( this.strStorageDir );
        }
        
        // If there is no table file yet, the storage starts with an empty record list.
        if ( System.IO.File.Exists( this.GetTableFileName() ) ) {
          this.Load();
        }
      }
      catch( Exception ex ) {
        ObvezaLog.PrintArgs( LogMsgTypes.Error, Thread.CurrentThread.Name, "Ошибка загрузки хранилища {0}: {1}", stgDesc.NickName, ex.Message );          
        throw;
      }
        
      // This 1 MiB buffer is reused by every stream copy in SaveData(Attributes, Stream). Those
      // calls run while lockThis is held.
      this.dataBuff = new Byte[ chunkLength ];
      this.bInited = true;
      // The 'r' event is queued only after bInited is set, so code reacting to it can call members
      // without running init again.
      this.addEvent( null, 'r' );

      this.thrStorage = new Thread( new ThreadStart(this.procStorage) );
      this.thrStorage.Name = base.Name;
      this.thrStorage.Start();
      
      ObvezaLog.PrintArgs(LogMsgTypes.Info, "Инициализация", "Хранилище '{0}' инициализировано", Name );     
      ObvezaLog.PrintArgs(LogMsgTypes.Event, "Инициализация", "{0}. File. Записей <{1}>.", Name, this.count ); 
    }
    
   
    /// <summary>
    /// Body of the background thread. Each pass saves if needed, fires pending events, then waits
    /// about one second.
    /// </summary>
    private void procStorage()
    {
      while ( ! this.bTerminate ) 
      {
        try  {
          if ( this.Modified ) 
          {
            // Ticks are 100 ns units, so 20,000,000 ticks is 2 seconds since the nModified stamp.
            // Several changes close together therefore lead to one save.
            if ( (DateTime.Now.Ticks - nModified) > 20000000L ) 
            {
              this.Save();
            }
          }
        }
        catch( Exception ex ) 
        {
          string strError = ex.Message;
          if ( ex.InnerException != null ) strError += ex.InnerException.Message;
          ObvezaLog.PrintArgs( LogMsgTypes.Error, Thread.CurrentThread.Name, "Запись хранилища '{0}': Ошибка {1}", NickName, strError );
        }

        // Event firing has its own try block, so a failed save still lets events go out, and the
        // reverse holds too. The thread keeps looping either way.
        try  
        {
          this.fireEvent();
        }
        catch( Exception ex ) 
        {
          string strError = ex.Message + ex.StackTrace;
          if ( ex.InnerException != null ) strError += ex.InnerException.Message + ex.InnerException.StackTrace;
          ObvezaLog.PrintArgs( LogMsgTypes.Error, Thread.CurrentThread.Name, "Обработка событий '{0}': Ошибка {1}", NickName, strError );
        }
        
        // The one-second wait is split into ten 100 ms sleeps, and bTerminate is checked before
        // each one. After done sets the flag, the loop ends within roughly 100 ms of finishing its
        // current pass.
        for ( int i=0 ; i<10; i++ )
        {
          if (this.bTerminate) break;
          Thread.Sleep(100);
        }
      }
      
      ObvezaLog.PrintArgs(LogMsgTypes.Info, Thread.CurrentThread.Name, "Завершение обработчика хранилища: {0}", NickName);
    }
    
    public override void done()
    {
      // The thread is stopped before the final save so the thread and done cannot write the table
      // at the same moment. done waits up to 20 seconds, then aborts the thread.
      if ( this.thrStorage != null && this.thrStorage.IsAlive )
      {
        bTerminate = true;
        this.thrStorage.Priority = ThreadPriority.AboveNormal;
        if ( !this.thrStorage.Join(20000) )
        {
          this.thrStorage.Abort();
        }
      }
      
      if ( bInited ) 
      {
        try  
        {
          // No final save is made when BreakFlag is set. A save error is only logged, so base.done
          // still runs.
          if ( this.Modified && !BreakFlag ) 
          {
            this.Save();
          }
        }
        catch( Exception ex ) 
        {
          ObvezaLog.PrintArgs( LogMsgTypes.Error, Name, "Ошибка закрытия хранилища: {0}. Данные могут быть потеряны.", ex.Message );
        }
      }

      base.done();
    }

    public override int count
    {
      get 
      {
        // Reading the count can start the storage, including its background thread.
        CheckInit();
        return this.arrRecords.Count;
      }
    }

    public override int ColumnCount
    {
      get 
      {
        if ( stgDesc.Columns == null ) 
          return 0;
        return stgDesc.Columns.Length;
      }
    }

    
    private string GetTableFileName()
    {
      // When NickName is empty the table file is "table.rec".
      return Path.Combine( strStorageDir, (stgDesc.NickName == string.Empty ? "table" : stgDesc.NickName) + ".rec" );
    }

    private int GetNextRecID() 
    {
      // Pre-increment: an empty storage gives 1 first. After loading records 3 and 7, the next ID
      // is 8.
      return ++nSequence;
    }
    
    
    protected virtual string GetDataFileName( Attributes attr )
    {
      // Throws if RECID is not a decimal number. Example: NickName "in" and RECID "42" give
      // "in00000042.dat".
      int nRecID = Convert.ToInt32( attr["RECID"], 10 );
      return Path.Combine( strStorageDir, 
                          string.Format( @"{0}{1}.dat", 
                                        this.stgDesc.NickName, 
                                        nRecID.ToString("D8") )
                          );
    }
    
    
    /// <summary>
    /// Binary search with a probe whose only set value is RecID. It works only while arrRecords
    /// stays in the order that comparison expects. New records are appended with rising IDs, and
    /// Save and Load keep the list order.
    /// </summary>
    private StorageAttributes findRec( string key, out int index ) 
    {
      StorageAttributes res = null;
      index = -1;

      try 
      {
        StorageAttributes sa = new StorageAttributes();
        sa.RecID = Convert.ToInt32( key );
        index = arrRecords.BinarySearch( sa );

        // A negative BinarySearch result means the key was not found. A key that is not numeric
        // makes Convert throw, which is caught below. Both cases return null with index -1.
        if ( index >= 0 && index < arrRecords.Count ) 
        {
            res = (StorageAttributes)arrRecords[index];
        }
      }
      catch( Exception ) 
      {
        return null;
      }
      
      return res;
    }

    /// <summary>
    /// Every change goes through here, so each one queues an event and marks the table for the
    /// background save.
    /// </summary>
    private void OnChanged( string key, char state) 
    {
      base.addEvent( key, state );
      this.Modified = true;
    }

    protected void CheckInit()
    {
      if ( !this.bInited ) 
      {
        this.init();              
      }
    }
    
    public override void Save()
    {
      lock( lockThis ) 
      {
        if ( this.bInited ) 
        {
          // FileMode.Create cuts any existing table to zero length. Modified is cleared only after
          // the whole document has been written, so a failed write is retried on a later pass.
          using ( FileStream fs = new FileStream(this.GetTableFileName(), 
                                  FileMode.Create,FileAccess.Write, FileShare.None) )
          {
            // The table is written with Windows code page 1251. Each record becomes one Record
            // element, and each attribute entry becomes one XML attribute on it.
            XmlTextWriter xw = new XmlTextWriter(
              fs, System.Text.Encoding.GetEncoding(1251));
            xw.Formatting = Formatting.Indented;
            xw.WriteStartDocument();
            xw.WriteStartElement( "Storage" );			

            foreach( Attributes attr in arrRecords )
            {
              xw.WriteStartElement( "Record" );			

              foreach ( DictionaryEntry de in attr ) 
              {
                xw.WriteAttributeString( (string)de.Key, (string)de.Value );
              }
              
              xw.WriteEndElement();
            }
            
            xw.WriteEndElement();
            xw.WriteEndDocument();
            xw.Close();
            fs.Close();
          
            this.Modified = false;
          }
        }
      }
    }
    
    private void Load()
    {
      lock( lockThis ) 
      {
        using (FileStream fs = new FileStream(this.GetTableFileName(), 
                                   FileMode.Open, FileAccess.Read, FileShare.Read) )
        {
          XmlDocument doc = new XmlDocument();
          doc.Load( fs );

          // The list and the sequence are reset only after the XML has parsed. A malformed file
          // throws here and leaves the current table as it was.
          arrRecords.Clear();
          this.nSequence = 0;

          XmlNodeList list = doc.GetElementsByTagName( "Record" );
          
          foreach ( XmlNode node in list ) 
          {
            StorageAttributes attr = new StorageAttributes(attrDefault);
            
            if ( node.Attributes != null ) 
            {
              foreach ( XmlAttribute attrName in node.Attributes ) 
              {
                // Names are upper-cased before matching. Attributes that are not in attrDefault
                // are dropped, and missing ones keep their default values.
                if ( attr.Contains( attrName.Name.ToUpper() ) ) 
                {
                  attr[attrName.Name.ToUpper()] = attrName.Value;
                }
              }
            }
            arrRecords.Add( attr );
            // Each loaded record is added to the indexes here, since init cleared them before
            // loading.
            base.AddIndexes( attr );
            int nRecID = attr.RecID;
            if ( nRecID > this.nSequence ) 
            {
              this.nSequence = nRecID;
            }
          }
          
          this.Modified = false;
        }
      }
    }

    private const int chunkLength = 1048576;
    
    private byte[] dataBuff;
    
    private void SaveData( Attributes attr, byte[] arrData )
    {
      try
      {
        using (FileStream fs = new FileStream( GetDataFileName(attr), 
                                   FileMode.Create, FileAccess.Write, FileShare.None) )
        {
        fs.Write( arrData, 0, arrData.Length );
        }
      }
      catch( UnauthorizedAccessException ex )
      {
      // Access errors are rethrown as a storage exception that names the storage. Other IO errors
      // pass through unchanged.
      throw new GalvafenException("Нет доступа к хранилищу <"+stgDesc.Name+">.", ex);
      }
    }
    
    private void SaveData( Attributes attr, Stream data ) 
    {
      int nBytesRead = 0;
      
      using (FileStream fs = new FileStream( this.GetDataFileName(attr), 
                        FileMode.Create, FileAccess.Write, FileShare.None ) ) 
      {
        // Copies the stream to the end in chunks of up to 1 MiB. The data file is created or
        // truncated before the first read.
        while ( (nBytesRead=data.Read( this.dataBuff, 0, this.dataBuff.Length)) > 0 )
        {
          fs.Write( this.dataBuff, 0, nBytesRead );
        }
      }
    }

    private byte[] LoadData( Attributes attr )
    {
      string fileName = this.GetDataFileName(attr);
      
      try {
        // Opens the file through FileOperations.tryOpen with the value 10. A missing file or a
        // timeout is logged, and the method returns null instead of throwing.
        using (FileStream fs = FileOperations.tryOpen(fileName, true, FileShare.Read, 10))
        {
          byte[] arrData  = new byte[fs.Length];
          // A single Read call fills the buffer sized to the file length.
          fs.Read( arrData, 0, arrData.Length );

          return arrData;
        }
      }
      catch ( FileNotFoundException ex ) 
      {
        ObvezaLog.Print( LogMsgTypes.Error, Name, "Файл данных отсутствует : " + fileName);
        ObvezaLog.Print( LogMsgTypes.Info, Name, ex.ToString());
      }
      catch ( FileOperations.CannotOpenFileException ex ) 
      {
        ObvezaLog.Print( LogMsgTypes.Error, Name, "Истекло время ожидания. Файл данных недоступен : " + fileName);
        ObvezaLog.Print( LogMsgTypes.Info, Name, ex.ToString());
      }
      return null;
    }

    
    public override bool exists(string key)
    {
      lock (lockThis)
      {
        this.CheckInit();
        int index;
        StorageAttributes sa = this.findRec( key, out index );

        return sa != null;
      }
    }
    
    public override bool existsEdRefId(string EDAuthor, string EDDate, string EDNo) 
    {
      StorageAttributes saParams = new StorageAttributes();
      
      saParams["EDAUTHOR"] = EDAuthor;
      saParams["EDDATE"] = EDDate;
      saParams["EDNO"] = EDNo;
      
      // Uses index 0, which is searched with EDAUTHOR, EDDATE and EDNO.
      return indexfind(0, saParams) != null;
    }

    
    public override string insert(Stream data, StorageAttributes attributes)
    {
      lock( lockThis ) 
      {
        CheckInit();

        // The new row starts from the defaults and is merged with the caller's attributes through
        // the | operator. RecID, UserName and TimeStamp are then set here, replacing any values
        // the caller passed.
        StorageAttributes row = new StorageAttributes(attrDefault);
        
        row |= attributes;

        int nRecID = GetNextRecID();
        
        string strRecID = Convert.ToString( nRecID );

        row.RecID   = nRecID;
        row.UserName = Environment.UserName;
        // The same time stamp is also written back into the caller's attributes object.
        row.TimeStamp = attributes.TimeStamp = DateTime.Now;

        // The data file is written before the row joins the table, so a write failure leaves no
        // table entry, though the ID has already been used.
        this.SaveData( row, data ); 
        
        arrRecords.Add( row );
        this.AddIndexes( row );
          
        this.OnChanged( strRecID, 'c' );
        return strRecID;
      }
    }

    /// <summary>
    /// Same as insert, except no data file is written, so a later select of this record's data can
    /// return null.
    /// </summary>
    public override string insertAttributes(StorageAttributes attributes)
    {
      lock( lockThis )
      {
        CheckInit();

        StorageAttributes row = new StorageAttributes( attrDefault );
        
        row |= attributes;

        int nRecID = GetNextRecID();
        
        string strRecID = Convert.ToString( nRecID );

        row.RecID   = nRecID;
        row.UserName = Environment.UserName;
        row.TimeStamp = DateTime.Now;

        arrRecords.Add( row );
        this.AddIndexes( row );
          
        this.OnChanged( strRecID, 'c' );
        return strRecID;
      }
    }

    
    public override string insertDocInp(Stream data, StorageAttributes attributes)
    {
      return this.insert( data, attributes );
    }

    public override string insertDocAcp(Stream data, StorageAttributes attributes)
    {
      return this.insert( data, attributes );
    }

    
    public override void update( string key, Byte[] data, StorageAttributes attributes )
    {
      lock( lockThis )
      {
        CheckInit();

        int index;
        StorageAttributes oldRec = this.findRec( key, out index );
        
        if ( oldRec == null ) { throw new StorageException( StorageError.ST_NODATA ); }
        
        int nRecID = oldRec.RecID;
        
        // The old index entries are removed while the record still has its old values. The merged
        // record is then indexed under its new values.
        this.DelIndexes( oldRec );
        arrRecords[index] = oldRec | attributes;
        
        ((StorageAttributes)arrRecords[index]).RecID = nRecID;
        this.AddIndexes( (StorageAttributes)arrRecords[index] );
 
        this.SaveData( (Attributes)arrRecords[index], data );
        
        this.OnChanged( key, 'u' );
      }
    }

    public override void updateAttributes( string key, StorageAttributes attributes )
    {
      lock( lockThis ) 
      {
        CheckInit();

        int index;
        StorageAttributes oldRec = this.findRec( key, out index );
        
        if ( oldRec == null ) { throw new StorageException( StorageError.ST_NODATA ); }
        
        int nRecID = oldRec.RecID;
        
        this.DelIndexes( oldRec );
        arrRecords[index] = oldRec | attributes;
        
        ((StorageAttributes)arrRecords[index]).RecID = nRecID;
        this.AddIndexes( (StorageAttributes)arrRecords[index] );
        
        this.OnChanged( key, 'u' );
      }
    }
    
    public override void updateData( string key, Byte[] data )
    {
      lock( lockThis )
      {
        CheckInit();

        int index;
        StorageAttributes oldRec = this.findRec( key, out index );
        
        if ( oldRec == null ) { throw new StorageException( StorageError.ST_NODATA ); }
        
        // Only the payload file is replaced. The attributes and indexes stay as they were.
        this.SaveData( (Attributes)oldRec, data );
        
        this.OnChanged( key, 'u' );
      }
    }
    

    /// <summary>
    /// Sets state and response without comparing them to the current values. Indexes are not
    /// touched.
    /// </summary>
    public override void updateState(string key, int state, string response)
    {
      lock( lockThis  )
      {
        CheckInit();

        int index;
        StorageAttributes oldRec = this.findRec( key, out index );
        
        if ( oldRec == null ) { throw new StorageException( StorageError.ST_NODATA ); }

        ((StorageAttributes)arrRecords[index]).State = state;
        ((StorageAttributes)arrRecords[index]).Response = response;
        
        this.OnChanged( key, 'u' );
      }
    }

    public override void updateState(string key, int state)
    {
      lock( lockThis )
      {
        CheckInit();

        int index;
        StorageAttributes oldRec = this.findRec( key, out index );
        
        if ( oldRec == null ) { throw new StorageException( StorageError.ST_NODATA ); }

        // The state only ever rises. Example: a record at state 3 updated with 2 stays at 3, and
        // no event is queued.
        if ( ((StorageAttributes)arrRecords[index]).State < state ) 
        {
          ((StorageAttributes)arrRecords[index]).State = state;
          this.OnChanged( key, 'u' );
        }
      }
    }

    
    public override void select( string key, out Byte[] data, out StorageAttributes attributes )
    {
      lock( lockThis )
      {
        CheckInit();

        int index;
        StorageAttributes attrs = this.findRec( key, out index );
        
        if ( attrs == null ) 
        {
          throw new StorageException( StorageError.ST_NODATA ); 
        }
        
        // data can be null when the payload file is missing or cannot be opened. See LoadData.
        data = this.LoadData( attrs );
        // Callers get a new StorageAttributes instance built from the stored one, not the stored
        // object itself.
        attributes = new StorageAttributes( (Attributes)attrs );
      }
    }

    public override void selectAttributes( string key, out StorageAttributes attributes )
    {
      lock( lockThis )
      {
        CheckInit();

        int index;
        StorageAttributes attrs = this.findRec( key, out index );
        
        if ( attrs == null ) { throw new StorageException( StorageError.ST_NODATA ); }
 
        attributes = new StorageAttributes( (Attributes)attrs );
      }
    }
    
    public override void selectData( string key, out Byte[] data )
    {
      lock( lockThis )
      {
        CheckInit();

        int index;
        StorageAttributes attrs = this.findRec( key, out index );
        
        if ( attrs == null ) { throw new StorageException( StorageError.ST_NODATA ); }

        data = this.LoadData( attrs );
      }
    }
    
    public override void selectFile( string key, string strFileName )
    {
      lock( lockThis )
      {
        CheckInit();

        int index;
        StorageAttributes attrs = this.findRec( key, out index );
        
        if ( attrs == null ) { throw new StorageException( StorageError.ST_NODATA ); }
        
        // File.Copy is called without overwrite, so it throws if strFileName already exists.
        System.IO.File.Copy( GetDataFileName(attrs), strFileName );
      }
    }
    

    public override List<StorageAttributes> selectByEDRefId(string EDAuthor, string EDDate, string EDNo) 
    {
      lock( lockThis )
      {
        CheckInit();

        List<StorageAttributes> arrAttrs = null;
        string[] arrIndexes = findByEdRefId( EDAuthor, EDDate, EDNo);

        // Returns null, not an empty list, when nothing matches. selectAttributes takes lockThis
        // again, which works because the lock is re-entrant.
        if ( arrIndexes != null && arrIndexes.Length > 0 ) 
        {
          arrAttrs = new List<StorageAttributes>();
          
          foreach ( string strRecID in arrIndexes ) 
          {
            StorageAttributes attrs;
            this.selectAttributes( strRecID, out attrs );
            arrAttrs.Add(attrs);
          }
        }
        
        return arrAttrs;
      }
    }
    
    public override List<string> selectStates( string packetId ) 
    {
      lock( lockThis )
      {
        CheckInit();

        StorageAttributes saParams = new StorageAttributes();

        saParams.PacketID = packetId;

        // Index 1 is searched by PacketID. The result lists each distinct STATE value once, in the
        // order the index returns the records.
        string[] arrIndexes = this.indexfind( 1, saParams );

        if ( arrIndexes == null || arrIndexes.Length == 0 ) return null;

        List<string> arrStates = new List<string>();

        foreach ( string strRecID in arrIndexes ) 
        {
          this.selectAttributes( strRecID, out saParams );
          
          if ( ! arrStates.Contains( saParams["STATE"] ) ) 
          {
            arrStates.Add( saParams["STATE"] );
          }
        }
        
        return arrStates;
      }
    }
    
    public override string selectResponse( string key ) 
    {
      lock( lockThis )
      {
        CheckInit();

        int index;
        StorageAttributes attrs = this.findRec( key, out index );
        
        if ( attrs == null ) { throw new StorageException( StorageError.ST_NODATA ); }

        return attrs.Response;
      }
    }
    
    public override List<StorageAttributes> selectResponsePck( string packetId ) 
    {
      lock( lockThis )
      {
        CheckInit();

        StorageAttributes saParams = new StorageAttributes();

        saParams.PacketID = packetId;

        string[] arrIndexes = this.indexfind(1, saParams);

        if ( arrIndexes == null || arrIndexes.Length == 0 ) return null;

        List<StorageAttributes> arrRes = new List<StorageAttributes>();

        foreach ( string strRecID in arrIndexes ) 
        {
          this.selectAttributes( strRecID, out saParams );
          
          // Only records with a non-empty Response are included. Returns null when the packet has
          // no records at all.
          if ( saParams.Response.Length > 0 ) 
          {
            arrRes.Add(saParams);
          }
        }
        
        return arrRes;
      }
    }

    public override void delete(string key)
    {
      lock( lockThis )
      {
        CheckInit();

        int index;
        StorageAttributes attrs = findRec( key, out index );
        
        if ( attrs == null ) { throw new StorageException( StorageError.ST_NODATA ); }
        
        try 
        {
          // Deletion errors, including those from the annex directory and the child storage, are
          // only logged. The record is still removed from the table below.
          System.IO.File.Delete( GetDataFileName(attrs) );

          // For these document types, the record also owns a directory named by its RECID, and
          // entries in the child storage keyed by the same RECID as packet id.
          if ( attrs.DocType == 1001 || attrs.DocType == 1002 || 
               attrs.DocType == 1003 || attrs.DocType == 1011 ||
               attrs.DocType == 273) 
          {
            string sAnnexDir = Path.Combine( strStorageDir, attrs["RECID"] );

            if ( Directory.Exists( sAnnexDir ) ) 
            {
              Directory.Delete( sAnnexDir, true );
            }

            if ( this.childStg != null ) 
            {
              childStg.deletePckDoc(attrs["RECID"]);
            }
          }
        }
        catch( Exception ex ) 
        {
          ObvezaLog.PrintArgs(LogMsgTypes.Error, Thread.CurrentThread.Name, "{0}. Ошибка удаления записи <{1}>. {2}", 
                                this.stgDesc.NickName, key, ex.Message );          
        }

        arrRecords.Remove( attrs );
        this.DelIndexes( attrs );

        this.OnChanged( attrs["RECID"], 'd' );
      }
    }

    public override void deletePckDoc( string pckId ) 
    {
      StorageAttributes attrs = new StorageAttributes();
      attrs["PACKETID"] = pckId;

      lock( lockThis )
      {
        CheckInit();

        // Runs from the end of the list so that RemoveAt does not shift entries that have not been
        // checked yet. The matching data files are left on disk.
        for ( int i = arrRecords.Count-1 ; i >=0  ; i-- ) 
        {
          if ( ((StorageAttributes)arrRecords[i])["PACKETID"] == pckId ) 
          {
            arrRecords.RemoveAt(i);
          }
        }

        // Index rows are removed using a probe that holds only PACKETID.
        base.DelIndexRow( attrs );

        // One event with an empty key stands for the whole packet.
        this.OnChanged( "", 'd' );
      }
    }



    public override string[] find(Attributes attributes)
    {
      lock( lockThis )
      {
        CheckInit();

        string[] arrIndex = null;

        ArrayList arrList = new ArrayList();

        // Collects the RECID of every record for which row.Contains(attributes) holds. Returns
        // null when there is no match.
        foreach ( StorageAttributes row in this.arrRecords ) 
        {
          if ( row.Contains( attributes ) )
          {
            arrList.Add( row["RECID"] );
          }
        }

        if ( arrList.Count > 0 ) 
        {
          arrIndex = new string[arrList.Count];

          for ( int i=0; i<arrIndex.Length; i++ ) 
          {
            arrIndex[i] = (string)arrList[i];
          }
        }

        return arrIndex;
      }
    }

    /// <summary>
    /// Takes no lock. An index number outside the range of arrIndexes returns null.
    /// </summary>
    public override string[] indexfind(int nIndex, StorageAttributes sa)
    {
      CheckInit();
      string[] arrRes = null;

      if ( nIndex >= 0 && nIndex < arrIndexes.Count ) 
      {
        arrRes = ((StorageIndex)arrIndexes[nIndex]).GetIndex(sa);
      }
      
      return arrRes;
    }

    public override string[] findByEdRefId(string EDAuthor, string EDDate, string EDNo) 
    {
      StorageAttributes saParams = new StorageAttributes();
      
      saParams["EDAUTHOR"] = EDAuthor;
      saParams["EDDATE"] = EDDate;
      saParams["EDNO"] = EDNo;
      
      return indexfind(0, saParams);
    }

    public override string[] findByPartId(string PartID) 
    {
      // PartID is not used. The call is find(null).
      return find(null) ;
    }
    

    public override string[] getEDDates()
    {
      lock( lockThis )
      {
        CheckInit();
        string[] arrDates = null;

        ArrayList arrList = new ArrayList();

        foreach ( StorageAttributes row in this.arrRecords ) 
        {
          if ( ! arrList.Contains(row.EDDate) ) 
          {
             arrList.Add( row.EDDate );
          }
        }

        // Distinct EDDate values, sorted by the default string comparison. Returns null when the
        // storage is empty.
        arrList.Sort();

        if ( arrList.Count > 0 ) 
        {
          arrDates = new string[arrList.Count];

          for ( int i=0; i< arrDates.Length; i++ ) 
          {
            arrDates[i] = (string)arrList[i];
          }
        }
        
        return arrDates;
      }
    }
    
    public override void clear()
    
    {
      lock( lockThis )
      {
        CheckInit();

        // Each data file is deleted on its own, and a failure is only logged, so one locked file
        // does not stop the clear.
        foreach( Attributes row in this.arrRecords ) 
        {
          try 
          {
            System.IO.File.Delete( GetDataFileName(row) );
          }
          catch( Exception ex ) 
          {
            ObvezaLog.PrintArgs(LogMsgTypes.Warning, Name, "Очистка хранилища: {0}", ex.Message);          
          }
        }
        
        CheckFilesInDirectory();
        
        arrRecords.Clear();

        if ( arrIndexes != null ) 
        {
          foreach ( StorageIndex idx in this.arrIndexes ) 
          {
            idx.Clear();
          }
        }
        
        Modified = true;
        // The empty table is saved at once instead of waiting for the background pass. The child
        // storage, if any, is then cleared the same way.
        this.Save();
        this.OnChanged( "clearstorage", 'r' );
        
        if ( this.childStg != null ) 
        {
          childStg.clear();                
        }        
      }
    }
    
    private void CheckFilesInDirectory() 
    {
      if ( ! Directory.Exists(strStorageDir) ) return;
      
      string strLogId = "Очистка хранилища " + this.Name;

      // Lists every file in the directory whose name starts with NickName. When more than one
      // remains, each one is deleted. Failures are logged per file, and the number removed is
      // reported.
      string[] arrFiles = Directory.GetFiles( strStorageDir, this.NickName +"*" );

      if ( arrFiles.Length > 1 ) 
      {
          string strMsg = string.Format( "В каталоге '{0}' обнаружено {1} файлов, не принадлежащих хранилищу!", strStorageDir, arrFiles.Length );
          ObvezaLog.Print( LogMsgTypes.Warning, strLogId, strMsg );
          int qRemoved = 0;
          foreach ( string fn in arrFiles ) 
          {
            string fullName = Path.Combine( strStorageDir, fn );
            try 
            {
              System.IO.File.Delete( fullName );
              qRemoved++;
            }
            catch( Exception ex ) 
            {
              ObvezaLog.PrintArgs( LogMsgTypes.Error, strLogId, "Невозможно удалить файл '{0}' - {1}", fullName, ex.Message );
            }
          }
          ObvezaLog.PrintArgs( LogMsgTypes.Warning, strLogId, "В каталоге '{0}' удалено '{1}' файлов, не принадлежащих хранилищу", strStorageDir, qRemoved );
      }
    }
    
    public override StorageAttributes CreateAttributes() 
    {
      CheckInit();
      // Starting the storage first makes sure the storage is initialized before the template copy
      // is returned.
      return new StorageAttributes(attrDefault);
    }

  }

}
