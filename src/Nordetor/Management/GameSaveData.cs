using System;

namespace Nordetor.Management
{
    /// <summary>
    /// What SaveSystem writes to a slot as JSON.
    /// </summary>
    [Serializable]
    public class GameSaveData
    {
    }
}
