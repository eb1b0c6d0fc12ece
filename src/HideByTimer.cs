/*
 * Deactivates its object after timer seconds of real time and restarts the countdown each time the
 * object is enabled.
 */
using UnityEngine;

public class HideByTimer : MonoBehaviour
{
	private float t;
	public float timer = 1.0f;
	
	void OnEnable()
	{
		t = timer;
	}
	
	void Update ()
	{
		if(t >= 0){
			t -= Time.unscaledDeltaTime;
		}else{
			gameObject.SetActive(false);
		}
	}
}
