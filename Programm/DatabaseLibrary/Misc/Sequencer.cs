/*
 * Keeps named counters in the sequencers table, one row per Name, with a 32-bit and a 64-bit value
 * column in that row. The GetNextValue methods run inside their own transaction. They lock the row
 * with SELECT ... FOR UPDATE, then either write back the incremented value or create the row with
 * 1, and commit. On any exception they roll back and rethrow. GetValue, HasKey and SetValue run
 * their statements without opening a transaction. SetValue tries an insert when the stored value
 * reads as 0 and falls back to an UPDATE when that insert reports a duplicate Name.
 */
namespace DatabaseLibrary.Misc {
    using System;
    using System.Collections;
    using DatabaseLibrary.Base;

    public static class Sequencer {
        public static readonly string S_WaWi_DruckBelegSessionID = "WaWi.DruckBelegSessionID";

        public static int GetNextValue_Int32(DbConnection DbConn, string Key) {
            // Allows exactly one duplicate-key retry. If another connection inserts the same Name
            // between the empty SELECT and this INSERT, the loop selects again and finds that row;
            // a second duplicate is rethrown.
            bool TryOnce = true;
            try {
                DbConn.BeginTransaction();
                int Value = 0;
                bool Inserted = false;
                IList RowValues = null;
                while(!Inserted) {
                    // The SELECT already adds 1, and FOR UPDATE holds the row lock until Commit or
                    // Rollback, so concurrent callers wait and each gets a distinct value.
                    // Example: a stored Value_I32 of 5 yields RowValues[1] = 6, which is written
                    // back and returned.
                    RowValues = DbConn.getSingleRow_Raw("SELECT ID,Value_I32+1 FROM sequencers WHERE Name=" + Key.ToDBValue() + " FOR UPDATE");
                    if(RowValues != null && RowValues.Count != 0) {
                        break;
                    }
                    try {
                        // A new key starts at 1, so the first call for it returns 1.
                        Value = 1;
                        InsertValue_Int32(DbConn, Key, Value);
                        Inserted = true;
                    } catch(ZephirDuplicateEntryException) {
                        if(TryOnce) {
                            TryOnce = false;
                        } else {
                            throw;
                        }
                    }
                }
                // Only the found-row path needs the UPDATE; after an insert the value 1 is already
                // stored.
                if(!Inserted) {
                    Value = Convert.ToInt32(RowValues[1]);
                    DbConn.nonquery("UPDATE sequencers SET Value_I32=" + Value.ToString() + " WHERE ID=" + RowValues[0].ToString());

                }
                DbConn.Commit();
                return Value;
            } catch {
                DbConn.Rollback();
                throw;
            }
        }

        /// <summary>
        /// Same steps as GetNextValue_Int32, applied to the Value_I64 column.
        /// </summary>
        public static long GetNextValue_Int64(DbConnection DbConn, string Key) {
            bool TryOnce = true;
            try {
                DbConn.BeginTransaction();
                long Value = 0;
                bool Inserted = false;
                IList RowValues = null;
                while(!Inserted) {
                    RowValues = DbConn.getSingleRow_Raw("SELECT ID,Value_I64+1 FROM sequencers WHERE Name=" + Key.ToDBValue() + " FOR UPDATE");
                    if(RowValues != null && RowValues.Count != 0) {
                        break;
                    }
                    try {
                        Value = 1;
                        InsertValue_Int64(DbConn, Key, Value);
                        Inserted = true;
                    } catch(ZephirDuplicateEntryException) {
                        if(TryOnce) {
                            TryOnce = false;
                        } else {
                            throw;
                        }
                    }
                }
                if(!Inserted) {
                    Value = Convert.ToInt64(RowValues[1]);
                    DbConn.nonquery("UPDATE sequencers SET Value_I64=" + Value.ToString() + " WHERE ID=" + RowValues[0].ToString());

                }
                DbConn.Commit();
                return Value;
            } catch {
                DbConn.Rollback();
                throw;
            }
        }

        public static int GetValue_Int32(DbConnection DbConn, string Key) {
            // If the scalar is null, Convert.ToInt32 returns 0, so a result of 0 does not tell an
            // absent key from a stored 0.
            return Convert.ToInt32(DbConn.getScalar("SELECT Value_I32 FROM sequencers WHERE Name=" + Key.ToDBValue()));
        }

        public static long GetValue_Int64(DbConnection DbConn, string Key) {
            return Convert.ToInt64(DbConn.getScalar("SELECT Value_I64 FROM sequencers WHERE Name=" + Key.ToDBValue()));
        }

        public static bool HasKey(DbConnection DbConn, string Key) {
            // The key counts as present when its ID converts to a nonzero number; a null scalar
            // converts to 0 and yields false.
            return Convert.ToInt32(DbConn.getScalar("SELECT ID FROM sequencers WHERE Name=" + Key.ToDBValue())) != 0;
        }

        static void InsertValue_Int32(DbConnection DbConn, string Key, int Value) {
            // The duplicate handling in GetNextValue and SetValue depends on this insert throwing
            // ZephirDuplicateEntryException for an existing Name.
            DbConn.EnableExceptions();
            DbConn.InsertValues("sequencers",
                new[]{
                     new Parameter("ID",DBNull.Value),
                     new Parameter("Name",Key),
                     new Parameter("Value_I32",Value)
                }
                );
        }

        static void InsertValue_Int64(DbConnection DbConn, string Key, long Value) {
            DbConn.EnableExceptions();
            DbConn.InsertValues("sequencers",
                new[]{
                     new Parameter("ID",DBNull.Value),
                     new Parameter("Name",Key),
                     new Parameter("Value_I64",Value)
                }
                );
        }

        public static bool SetValue_Int32(DbConnection DbConn, string Key, int Value) {
            // A value of 0 is taken to mean there is no row, so the insert is tried. If the Name
            // exists after all (stored as 0, or inserted concurrently), the duplicate is swallowed
            // and the UPDATE below runs instead.
            if(GetValue_Int32(DbConn, Key) == 0) {
                try {
                    InsertValue_Int32(DbConn, Key, Value);
                    return true;
                } catch(ZephirDuplicateEntryException) {

                }
            }

            // Returns whether the UPDATE reported a nonzero count.
            return DbConn.nonquery("UPDATE sequencers SET Value_I32=" + Value.ToString() + " WHERE Name=" + Key.ToDBValue()) != 0;
        }

        public static bool SetValue_Int64(DbConnection DbConn, string Key, long Value) {
            // Same insert-then-update fallback as SetValue_Int32, applied to Value_I64.
            if(GetValue_Int64(DbConn, Key) == 0) {
                try {
                    InsertValue_Int64(DbConn, Key, Value);
                    return true;
                } catch(ZephirDuplicateEntryException) {

                }
            }

            return DbConn.nonquery("UPDATE sequencers SET Value_I64=" + Value.ToString() + " WHERE Name=" + Key.ToDBValue()) != 0;
        }
    }


}
