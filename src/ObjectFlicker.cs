/*
 * Cycles through a list of GameObjects, showing one at a time and switching once per flicker
 * period. Null entries are skipped when toggling but still take a turn. OnEnable restarts at the
 * first entry.
 */
using UnityEngine;

public class ObjectFlicker : MonoBehaviour {

	[SerializeField] private float _flickerTime = 1;
    [SerializeField] private GameObject[] _objects;
    private int currentIndex;
    private float time;

    private void OnEnable()
	{
        time = 0;
        currentIndex = 0;
        for (int i = 0; i < _objects.Length; i++) 
		{
            if(_objects[i] != null) { _objects[i].SetActive(false); }
		}

        if (_objects.Length == 0) { return; }
        if (_objects[currentIndex] != null) { _objects[currentIndex].SetActive(true); }
    }

	void Update () 
	{
        if (_objects.Length == 0) { return; }
        // Time is normalized so that 1 means one full period.
        time += Time.deltaTime / _flickerTime;
	
		if(time >= 1)
		{
            // Subtracting 1 instead of zeroing keeps the overshoot, so the switches don't drift.
            time--;
            for(int i = 0; i < _objects.Length; i++)
			{
                if (_objects[i] != null) { _objects[i].SetActive(false); }
            }
            currentIndex++;

            if(currentIndex >= _objects.Length) { currentIndex = 0; }

            if (_objects[currentIndex] != null) { _objects[currentIndex].SetActive(true); }
        }
	}
}
