using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using PrireBex;
using System.IO;
using System.Xml.Serialization;
namespace BoatControl.Game
{
    /// <summary>
    /// Defines the scores system.
    /// </summary>
    public static class BestScoresManager
    {
        /// <summary>
        /// Defines the number of records to store at one time.
        /// </summary>
        public const int C_MAX_RECORDS = 50;

        /// <summary>
        /// Defines the number of read or write operation failures to wait for before a failure can be deemed valid.
        /// </summary>
        const int C_MAX_FAILED_READ_WRITE_ATTEMPTS = 10;

        /// <summary>
        /// Gets a sorted list containing the best scores.
        /// </summary>
        public static List<BestScoreRecord> BestScores;

        static int FailedReadWriteAttempts = 0;


        public static bool IsLoaded
        {
            get;
            private set;
        }

        public static bool IsSaveRequired
        {
            get;
            private set;
        }

        /// <summary>
        /// Reports a new score.
        /// </summary>
        /// <param name="score">The gamers score.</param>
        /// <returns>True if the score was added, or false if it did not make it onto the table.</returns>
        public static bool ReportScore(string gamer, ushort score, bool live, long ticks)
        {
            if (score == 0)
                return false; // If we really got 0, don't report it.

            if (BestScores == null)
                BestScores = new List<BestScoreRecord>(); // Make sure our high score table actually exists.

            lock (BestScores)
            {
                // Loop over the high-score table, up to its maximum size.
                for (int i = 0; i < C_MAX_RECORDS; i++)
                {
                    // If we reached the end of the table, add the score at the end.
                    if (i >= BestScores.Count)
                    {
                        BestScores.Add(new BestScoreRecord(gamer, score, live, ticks));

                        // Tell the method that it should save when it can.
                        IsSaveRequired = true;

                        return true;
                    }

                    // If the score and gamer tag are the same, don't actually add it to the table.
                    // This fixes a bug with players just leaving the game paused to take up cheevos or whatever.
                    if (BestScores[i].Score == score && BestScores[i].GamerTag == gamer
                        && BestScores[i].Ticks == ticks)
                        return false;

                    // If the score is higher than the current score in the table at index i...
                    if (BestScores[i].Score < score)
                    {
                        // Insert the score at i.
                        BestScores.Insert(i, new BestScoreRecord(gamer, score, live, ticks));

                        // Trim the table if needs be.
                        if (BestScores.Count > C_MAX_RECORDS)
                            BestScores.RemoveAt(BestScores.Count - 1);

                        // Tell the method that it should save when it can.
                        IsSaveRequired = true;

                        // And return true.
                        return true;
                    }
                }
            }

            // Return false if we can't add it.
            return false;
        }

        /// <summary>
        /// Saves high scores, as an asynchronous request.
        /// </summary>
        public static void SaveScores()
        {
            if (!GlobalStorageManager.CanSaveData) // We must be able to save.
                return;

            GlobalStorageManager.GetContainerAsync(HandleSaveScores);
        }

        static void HandleSaveScores(StorageContainer container)
        {
            lock (BestScores)
            {
                string savePath = Path.Combine(container.Path, "times_cache.dat");

                FileStream stream = null;
                try
                {
                    // Create a copy of the list.
                    List<BestScoreRecord> scores = new List<BestScoreRecord>();
                    scores.AddRange(BestScores);

                    // Delete any existing file.
                    if (File.Exists(savePath))
                        File.Delete(savePath);

                    // Create the file.
                    stream = new FileStream(savePath, FileMode.Create);

                    // Serialize the scores.
                    XmlSerializer serializer = new XmlSerializer(typeof(List<BestScoreRecord>));
                    serializer.Serialize(stream, scores);

                    // Close the file.
                    stream.Close();
                    stream.Dispose();

                    // Mark task as complete
                    IsSaveRequired = false;
                }
                catch
                {
                    if (stream != null)
                        stream.Dispose();
                    FailedReadWriteAttempts++;
                    if (FailedReadWriteAttempts >= C_MAX_FAILED_READ_WRITE_ATTEMPTS)
                    {
                        FailedReadWriteAttempts = 0;
                        IsSaveRequired = false;
                    }
                }
            }
        }

        /// <summary>
        /// Loads the scores as an asynchronous request.
        /// </summary>
        public static void LoadScores()
        {
            if (!GlobalStorageManager.CanSaveData) // We must be able to save in order to load...
                return;

            GlobalStorageManager.GetContainerAsync(HandleLoadScores);
        }

        static void HandleLoadScores(StorageContainer container)
        {
            string savePath = Path.Combine(container.Path, "times_cache.dat");

            if (File.Exists(savePath))
            {
                FileStream stream = new FileStream(savePath, FileMode.Open);

                try
                {
                    // Create the serializer.
                    XmlSerializer serializer = new XmlSerializer(typeof(List<BestScoreRecord>));
                    BestScores = (List<BestScoreRecord>)serializer.Deserialize(stream);
                }
                catch
                {
                    BestScores = new List<BestScoreRecord>();
                }
                finally
                {
                    stream.Close();
                    stream.Dispose();
                }
            }
            else
            {
                BestScores = new List<BestScoreRecord>();
            }

            IsLoaded = true;
        }

        /// <summary>
        /// Writes this list of scores to the network high score share.
        /// </summary>
        /// <param name="writer">A PacketWriter instance to use when writing the network share.</param>
        internal static void WriteNetworkShare(PacketWriter writer)
        {
            int basePos = writer.Position;
            int count = 0;
            // Start with a number indicating how many records we have.
            writer.Write(count);

            // Then write each one...
            for (int i = 0; i < BestScores.Count; i++)
            {
                if (BestScores[i].Live)
                {
                    writer.Write(BestScores[i].GamerTag);
                    writer.Write(BestScores[i].Score);
                    writer.Write(BestScores[i].Ticks);
                    count++;
                }
            }

            writer.Position = basePos;
            writer.Write(count);
            writer.Position = writer.Length;
        }

        /// <summary>
        /// Reads and adds the network high score share to this score share.
        /// </summary>
        /// <param name="reader">A PacketReader instance to use when reading.</param>
        internal static void ReadNetworkShare(PacketReader reader)
        {
            int count = reader.ReadInt32(); // Get the count.

            // A share never holds more records than the table itself.
            if (count > C_MAX_RECORDS)
                count = C_MAX_RECORDS;

            // Add each score...
            for (int i = 0; i < count && reader.Position < reader.Length; i++)
            {
                ReportScore(reader.ReadString(), reader.ReadUInt16(), true, reader.ReadInt64());
            }
        }
    }
}
