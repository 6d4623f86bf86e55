/*
 * Runs a generator fed by PlayerManager's resource deliveries. Fuel deliveries add one unit and
 * construction deliveries stack a new pylon icon under _pylonHolder. Each frame, fuel drains and
 * the empty fraction of the tank becomes the player's speed override and drives the smoke effect's
 * parameters. Pylons are taken from the front of the list, the icons are restacked, and
 * PlayerManager is told a pylon was received.
 */
using Nordetor.Management;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.VFX;
namespace Nordetor
{
    public class GeneratorSupervisor : MonoBehaviour
    {
        [SerializeField]
        private GameObject _pylonIcon;

        [SerializeField]
        private Transform _pylonHolder;

        [SerializeField]
        private float _pylonHeight;

        [Header("Audio")]
        [SerializeField]
        private AudioParams _firedAudio;
        [SerializeField]
        private AudioParams _placedWood;
        [SerializeField]
        private AudioParams _placedMetal;

        [Header("VFX")]
        [SerializeField]
        private VisualEffect smokeEffect;

        /// <summary>
        /// Index 0 sits lowest in the stack, and additions and removals both use index 0.
        /// </summary>
        List<GameObject> pylons = new List<GameObject>();
        [Header("Feul")]
        [SerializeField]
        private float _maxFeulAmount;
        [SerializeField]
        private float _timeToUseFeul;
        private float currentFeulAmount;


        private void Start()
        {
            // Subscribes in Start, so PlayerManager must exist by then; the tank starts full.
            GenericMonoBehaviourSingleton<PlayerManager>.Instance.DeliverRescourceAction += RescourceDelivered;

            currentFeulAmount = _maxFeulAmount;
        }


        private void RescourceDelivered(RescourceDefinition definition)
        {
            if (definition.RescourceType == RescourceType.Feul)
            {
                FeulAdded();
            }
            if (definition.RescourceType == RescourceType.Construction)
            {
                PylonAdded();
            }
        }
        private void FeulAdded()
        {
            GenericMonoBehaviourSingleton<GameAudioManager>.Instance.PlaySound(_placedWood, transform.position);
            GenericMonoBehaviourSingleton<GameAudioManager>.Instance.PlaySound(_firedAudio, transform.position);

            // Not capped at _maxFeulAmount. Above the maximum, the clamped Lerp below keeps the
            // override at 0.
            currentFeulAmount += 1;
        }
        public int PylonsLeft => pylons.Count;

        public void PylonRemoved()
        {
            // With no pylons this does nothing, so PlayerManager is not notified.
            if (pylons.Count == 0)
            {
                return;
            }
            Destroy(pylons[0]);
            pylons.RemoveAt(0);
            RecalculateHieghts();
            GenericMonoBehaviourSingleton<PlayerManager>.Instance.RecivedPylon();
        }
        private void PylonAdded()
        {
            GenericMonoBehaviourSingleton<GameAudioManager>.Instance.PlaySound(_placedMetal, transform.position);

            print("Pylon Added");
            GameObject g = Instantiate(_pylonIcon, _pylonHolder);
            // The newest pylon takes the bottom slot and the others shift up one _pylonHeight.
            pylons.Insert(0, g);
            RecalculateHieghts();
        }
        private void RecalculateHieghts()
        {
            var stackedHeight = 0f;
            foreach (var pylon in pylons)
            {
                pylon.transform.localPosition = new Vector3(0f, stackedHeight, 0f);
                stackedHeight += _pylonHeight;
            }
        }
        private void Update()
        {
            if (currentFeulAmount > 0)
            {
                // Drains one unit every _timeToUseFeul seconds, clamped at zero.
                currentFeulAmount -= Time.deltaTime / _timeToUseFeul;
                if (currentFeulAmount < 0f)
                {
                    currentFeulAmount = 0f;
                }
            }

            // With a maximum of 5 and 2.5 left, this gives 1 - 0.5 = 0.5. A full tank gives 0 and
            // an empty one gives 1.
            var targetSpeed = Mathf.Lerp(0f,1f, 1f - (currentFeulAmount/_maxFeulAmount));

            GenericMonoBehaviourSingleton<PlayerManager>.Instance.SetSpeedOverride(targetSpeed);
            // Smoke scales inversely: at override 0 the spawn rate is 30, and at 1 it is 2.
            smokeEffect.SetFloat("spawnRate", Mathf.Lerp(2f,30f, 1f- targetSpeed));
            smokeEffect.SetFloat("minLifetime", Mathf.Lerp(0.1f,1f, 1f- targetSpeed));
            smokeEffect.SetFloat("maxLifetime", Mathf.Lerp(2f,4f, 1f- targetSpeed));
        }
    }
}
