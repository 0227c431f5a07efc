#region 

using System;
using ProducerAccessApp.Core;
using Akavache.Sqlite3;

#endregion
namespace ProducerAccessApp.Core
{
    
    [RefitInternalGenerated.Preserve]
    public static class LinkerPreserve
    {
        static LinkerPreserve()
        {   //just to make sure Sqlite doesn't get linked out
            // The static constructor never runs because nothing calls into this class; the typeof
            // reference alone keeps the SQLite cache type from being trimmed.
            throw new Exception(typeof(SQLitePersistentBlobCache).FullName);
        }
    }
}
