/*
 * Declares an empty singleton type with no members of its own.
 */
using Nordetor;
using UnityEngine;

namespace Nordetor.Management
{
    public class GameManager : GenericMonoBehaviourSingleton<GameManager>
    {
    }
}
