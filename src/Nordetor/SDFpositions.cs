/*
 * Pushes shader globals every frame: the positions of up to ten follower objects, the main
 * object's position and radius, and lighting and gradient settings. Tracked transforms are not
 * read directly. AddNewSDFTracker assigns each one to a free PositionFollow follower, which copies
 * its position every frame, and Update reads the followers' positions. At awake it caches the
 * followers' PositionFollow components and picks one gradient map and accent colour at random.
 */
using Nordetor.Management;

using UnityEngine;

namespace Nordetor
{
    [ExecuteAlways]
    public class SDFpositions : GenericMonoBehaviourSingleton<SDFpositions>
    {
        /// <summary>
        /// Reused each frame as the buffer passed to _ObjectPosition; its ten entries line up with
        /// objectArray.
        /// </summary>
        public Vector4[] positions = new Vector4[10];

        [SerializeField] private Transform[] objectArray = new Transform[10];
        /// <summary>
        /// Filled in OnSingletonAwake, index for index with objectArray.
        /// </summary>
        private PositionFollow[] positionFollowArray = new PositionFollow[10];
        
        [SerializeField] private Transform mainObject;
        [SerializeField] private float influence;
        [SerializeField] private float lineWidth;
        [SerializeField] private float mainObjectRadius;
        [SerializeField] private float radius;
		
		[Header("Gradient Maps")]
        [SerializeField] public Texture2D currentGradientMap;
        [SerializeField] public Color currentColor;
        [System.Serializable]

        private class GradientParams 
        {
            public Texture2D texture;
            public Color color;
        }

        [SerializeField] private GradientParams[] gradientMaps;

        [SerializeField] private float posterisationSteps = 70;

        [SerializeField] private float lightingIntensity = 6;
        [SerializeField] private float shadowIntensity = 0.5f;
        [SerializeField] private Color ambientColour;
        [SerializeField] private float emissionBrightness = 1;

		#region Monobehaviors
        protected override void OnSingletonAwake()
        {
            for (int x = 0; x < objectArray.Length; x++)
            {
                positionFollowArray[x] = objectArray[x].GetComponent<PositionFollow>();
            }
	
            // sets up the gradient map
            var choice = Random.Range(0, gradientMaps.Length);

            // The integer Random.Range excludes its upper bound, so with three maps the choice is
            // 0, 1 or 2, and the texture and colour always come from the same entry.
            currentGradientMap = gradientMaps[choice].texture;
            currentColor = gradientMaps[choice].color;
        }
        #region Updates
        /// <summary>
        /// Runs in the editor as well because of ExecuteAlways.
        /// </summary>
        void Update()
        {
            Vector4 mainPos = mainObject.transform.position;

            for (int x = 0; x < 10; x++)
            {
                if (objectArray[x] == null)
                {
                    return;
                }

                Vector4 position = objectArray[x].transform.position;
                positions[x] = position;
            }

            Shader.SetGlobalVectorArray("_ObjectPosition", positions); // --positions adjusted earlier
            Shader.SetGlobalVector("_MainObjectPosition", mainPos);
            Shader.SetGlobalFloat("_MainObjectRadius", mainObjectRadius);
           
            Shader.SetGlobalFloat("_Influence", influence);
            Shader.SetGlobalFloat("_LineWidth",lineWidth);
            Shader.SetGlobalFloat("_Radius", radius);

            Shader.SetGlobalTexture("_GradientTex",currentGradientMap);
            Shader.SetGlobalFloat("_PosterisationSteps", posterisationSteps);
            Shader.SetGlobalFloat("_LightStrength", lightingIntensity);
            Shader.SetGlobalFloat("_ShadowIntensity", shadowIntensity);
            Shader.SetGlobalColor("_AmbientColour", ambientColour);
            Shader.SetGlobalFloat("_EmissionBrightness", emissionBrightness);
            Shader.SetGlobalColor("_AccentColour", currentColor);
        }
        #endregion


		#endregion
		
        /// <summary>
        /// ZoneSupervisor calls this with the zone's current scale, so the shader's main radius
        /// follows the shrinking zone.
        /// </summary>
        public void SetMainRadius(float rqadius)
        {
            mainObjectRadius = rqadius;
        }

        /// <summary>
        /// Takes the first follower whose target is null; if all ten are busy, the transform goes
        /// untracked and only an error is logged.
        /// </summary>
        public void AddNewSDFTracker(Transform trans) 
        {
            bool foundSpot = false;
            foreach(PositionFollow pos in positionFollowArray) 
            {
                if (!pos.IsFollowActive) 
                {
                    pos.SetFollowtransform(trans);
                    foundSpot = true;
                    break;
                }
            }

            if (!foundSpot) 
            {
                Debug.LogError("NO TRACKER FOUND" + this);
            }
        }

        /// <summary>
        /// Sends the call to every follower; each one whose target equals trans clears it and parks
        /// itself below its parent, and the rest ignore it.
        /// </summary>
        public void RemoveSDFTracker(Transform trans) 
        {
            foreach(PositionFollow pos in positionFollowArray) 
            {
                pos.StopFollowTransform(trans);
            }
        }
    }
}
