/*
 * Stores numbered save slots as pretty-printed JSON text files under
 * Application.persistentDataPath, using JsonUtility with GameSaveData; every method derives the
 * file path from the slot index through SaveFileName.
 */
using System.IO;
using UnityEngine;

namespace Nordetor.Management
{
    public static class SaveSystem
    {

        public static string SaveFileName(int index)
        {
            // Index 3 gives CRAWL_03.txt and 12 gives CRAWL_012.txt.
            return Application.persistentDataPath + "/CRAWL_0" + index + ".txt"; //does not depend on game length
        }

        public static void SaveGameData(GameSaveData data, int index)
        {
            string json = JsonUtility.ToJson(data, true);
            File.WriteAllText(SaveFileName(index), json);
        }

        public static void RemoveSaveData(int index)
        {
            if (File.Exists(SaveFileName(index)))
                File.Delete(SaveFileName(index));
        }

        /// <summary>
        /// data is replaced only when the file exists; otherwise it keeps its value and false is
        /// returned.
        /// </summary>
        public static bool LoadGameData(int index, ref GameSaveData data)
        {
            if (File.Exists(SaveFileName(index)))
            {
                string json = File.ReadAllText(SaveFileName(index));
                data =JsonUtility.FromJson<GameSaveData>(json);
                return true;
            }
            return false;
        }
    }
}
