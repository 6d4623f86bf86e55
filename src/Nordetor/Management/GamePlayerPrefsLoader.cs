/*
 * Loads every stored setting into GamePlayerPrefs from this component's Awake; anything that reads
 * those properties before it runs sees type defaults instead.
 */
using Nordetor;
using Nordetor.Management;
using UnityEngine;

namespace Nordetor.Management
{
    public class GamePlayerPrefsLoader : MonoBehaviour
    {

        #region GFX Settings

        #endregion GFX Settings


        #region Sound Settings
        #endregion Sound Settings

        #region Chat Settings


        #endregion Chat Settings

        private void Awake()
        {
            GamePlayerPrefs.InitializeAllValues();
        }
    }
}
