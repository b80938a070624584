/*
 * Keeps a per-level table of time records in memory, stores it as XML in the storage container and
 * exchanges it with other consoles over the network. ReportTime is where records enter the table,
 * both locally and from received shares, and it sets IsSaveRequired whenever the table changes.
 * LoadTimes and SaveTimes only ask for a container; the file work happens in the Handle callbacks.
 * RabidGophersModule.Update polls IsLoaded and IsSaveRequired every frame, so loading comes first
 * and saving follows.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using PrireBex;
using System.IO;
using System.Xml.Serialization;

namespace RabidGophers
{
    /// <summary>
    /// Manages the network/local cache of the high scores!
    /// </summary>
    public static class BestTimesManager
    {
        public const int C_MAX_TIMES_PER_LEVEL = 15;
        private const int C_MAX_FAILED_READ_WRITE_ATTEMPTS = 10;

        /// <summary>
        /// Only a failed save increments this, and it is reset only on reaching the limit, so
        /// failures spread over time add up.
        /// </summary>
        private static int FailedReadWriteAttempts = 0;

        /// <summary>
        /// The outer index is the level index; each inner list holds that level's records ordered
        /// by descending Time, at most C_MAX_TIMES_PER_LEVEL long. It is null until the first load
        /// or report.
        /// </summary>
        private static List<List<BestTimeRecord>> BestTimes;

        /// <summary>
        /// Is this manager loaded?
        /// </summary>
        public static bool IsLoaded { get; private set; }

        /// <summary>
        /// Does this manager need to save itself (a new time has been recorded)
        /// </summary>
        public static bool IsSaveRequired { get; private set; }

        /// <summary>
        /// Reports a time for a level that should be processed!
        /// </summary>
        /// <param name="levelIndex"></param>
        /// <param name="gamer"></param>
        /// <param name="time"> </param>
        /// <param name="live"> </param>
        public static bool ReportTime(int levelIndex, string gamer, float time, bool live)
        {
            if (time == 0f) return false;

            if (BestTimes == null)
                BestTimes = new List<List<BestTimeRecord>>();

            // HandleSaveTimes takes the same lock, so a save does not serialize a level list while
            // it is being changed here.
            lock (BestTimes)
            {
                for (int i = BestTimes.Count; i <= levelIndex; ++i)
                {
                    BestTimes.Add(new List<BestTimeRecord>());
                }

                // The first of three cases to match decides. Example: with times [30, 20] and a
                // new 25, 30 < 25 fails and 20 < 25 holds, so 25 is inserted at index 1, giving
                // [30, 25, 20].
                for (int i = 0; i < C_MAX_TIMES_PER_LEVEL; i++)
                {
                    // Reaching the end of a list shorter than the cap appends the record below
                    // every entry already there.
                    if (i >= BestTimes[levelIndex].Count)
                    {
                        BestTimes[levelIndex].Add(new BestTimeRecord(gamer, time, live));
                        IsSaveRequired = true;
                        return true;
                    }

                    // The same gamer with the same time is not added again, but a local record
                    // becomes live when a share reports it, and true is returned either way.
                    if (BestTimes[levelIndex][i].Time == time && BestTimes[levelIndex][i].GamerTag == gamer)
                    {
                        if (!BestTimes[levelIndex][i].Live && live)
                        {
                            BestTimes[levelIndex][i].Live = true;
                            IsSaveRequired = true;
                        }
                        return true;
                    }

                    if (BestTimes[levelIndex][i].Time < time)
                    {
                        BestTimes[levelIndex].Insert(i, new BestTimeRecord(gamer, time, live));
                        // An insert into a full list leaves 16 entries, so the lowest one is
                        // dropped to restore the cap of 15.
                        if (BestTimes[levelIndex].Count > C_MAX_TIMES_PER_LEVEL)
                            BestTimes[levelIndex].RemoveAt(BestTimes[levelIndex].Count - 1);

                        IsSaveRequired = true;
                        return true;
                    }
                }
            }

            // This is reached only when the level holds 15 records, none has a smaller time and
            // none matches by gamer and time.
            return false;
        }

        /// <summary>
        /// Get the fastest times for a level
        /// </summary>
        /// <param name="levelIndex"></param>
        /// <returns></returns>
        public static BestTimeRecord[] GetFastestTimesForLevel(int levelIndex)
        {
            if (BestTimes == null)
                BestTimes = new List<List<BestTimeRecord>>();

            if (levelIndex >= BestTimes.Count)
                return new BestTimeRecord[0];

            return BestTimes[levelIndex].ToArray();
        }

        /// <summary>
        /// Saves the current times to isolated storage.
        /// </summary>
        public static void SaveTimes()
        {
            // Without storage, IsSaveRequired stays set, so the module's Update asks again on a
            // later frame.
            if (!GlobalStorageManager.CanSaveData)
                return;

            GlobalStorageManager.GetContainerAsync(HandleSaveTimes);
        }
        private static void HandleSaveTimes(StorageContainer container)
        {
            lock (BestTimes)
            {
                string fileName = Path.Combine(container.Path, "times_cache.dat");

                FileStream stream = null;
                try
                {
                    List<List<BestTimeRecord>> sav = new List<List<BestTimeRecord>>();
                    sav.AddRange(BestTimes);
                    if (File.Exists(fileName))
                        File.Delete(fileName);


                    stream = new FileStream(fileName, FileMode.Create);
                    XmlSerializer serializer = new XmlSerializer(typeof(List<List<BestTimeRecord>>));

                    serializer.Serialize(stream, sav);

                    stream.Close();
                    stream.Dispose();

                    // This is cleared only after serialization succeeds; a failure leaves it set
                    // so that Update retries.
                    IsSaveRequired = false;
                }

                catch
                {
                    if (stream != null)
                        stream.Dispose();

                    FailedReadWriteAttempts++;

                    // After ten failures, the pending save is abandoned and retries stop until the
                    // table changes again.
                    if (FailedReadWriteAttempts >= C_MAX_FAILED_READ_WRITE_ATTEMPTS)
                    {
                        FailedReadWriteAttempts = 0;
                        IsSaveRequired = false;
                    }
                }
            }
        }

        /// <summary>
        /// Loads up the list of times currently registered in the game.
        /// </summary>
        public static void LoadTimes()
        {
            // IsLoaded stays false when storage is unavailable, so the module keeps calling this
            // each frame and holds off saving and sharing.
            if (!GlobalStorageManager.CanSaveData)
                return;

            GlobalStorageManager.GetContainerAsync(HandleLoadTimes);
        }
        private static void HandleLoadTimes(StorageContainer container)
        {
            string fileName = Path.Combine(container.Path, "times_cache.dat");

            if (File.Exists(fileName))
            {
                FileStream stream = new FileStream(fileName, FileMode.Open);
                try
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(List<List<BestTimeRecord>>));
                    // The loaded table replaces BestTimes outright, discarding any times reported
                    // before the load finished.
                    BestTimes = (List<List<BestTimeRecord>>)serializer.Deserialize(stream);
                }

                catch
                {
                    BestTimes = new List<List<BestTimeRecord>>();
                }

                finally
                {
                    stream.Close();
                    stream.Dispose();
                }
            }

            else BestTimes = new List<List<BestTimeRecord>>();

            IsLoaded = true;
        }

        /// <summary>
        /// Catalogs all of the best times necessary to send up to all clients.
        /// </summary>
        /// <param name="writer"></param>
        internal static void WriteNetworkShare(PacketWriter writer)
        {
            writer.Write(BestTimes.Count);

            for (int z = 0; z < BestTimes.Count; z++)
            {
                // The count of live records is not known yet, so a zero placeholder is written and
                // its position is remembered.
                int countPosition = writer.Position;
                int newAmount = 0;

                writer.Write(newAmount);

                for (int i = 0; i < BestTimes[z].Count; i++)
                {
                    if (BestTimes[z][i].Live)
                    {
                        writer.Write(BestTimes[z][i].GamerTag);
                        writer.Write(BestTimes[z][i].Time);

                        newAmount++;
                    }
                }

                // Seek back to overwrite the placeholder, then return to the end so the next level
                // is appended. Example: three records with two live write 0 and two pairs, then
                // the 0 becomes 2.
                writer.Position = countPosition;
                writer.Write(newAmount);
                writer.Position = writer.Length;
            }
        }

        /// <summary>
        /// Catalogs all the best times that have been sent up from the console!
        /// </summary>
        /// <param name="reader"></param>
        internal static void ReadNetworkShare(PacketReader reader)
        {
            try
            {
                int levelAmount = reader.ReadInt32();

                // A share never holds more levels than the game has.
                if (levelAmount > (int)RabidGophersGameType.GopherSnipe + 1)
                    levelAmount = (int)RabidGophersGameType.GopherSnipe + 1;

                for (int z = 0; z < levelAmount; z++)
                {
                    int timesCount = reader.ReadInt32();

                    for (int i = 0; i < timesCount; i++)
                    {
                        // Each received record is ranked through ReportTime as live. Arguments are
                        // evaluated left to right, so the tag is read before the time, matching
                        // the write order.
                        ReportTime(z, reader.ReadString(), reader.ReadSingle(), true);
                    }
                }
            }

            // A share whose counts do not match what it holds is taken only as far as it reads.
            catch { }
        }
    }
}
