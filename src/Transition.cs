using UnityEngine;

public class Transition : MonoBehaviour
{
	public event System.Action onTrigger;
	
	private LWFObject lwfObject;
	
	private void Awake()
	{
		//The transition covers the scene change, so it outlives the scene that started it
		DontDestroyOnLoad(gameObject);
		lwfObject = transform.FindChild("LWF").GetComponent<LWFObject>();
		lwfObject.AddEventHandler("trigger", OnTrigger);
		lwfObject.AddEventHandler("complete", OnComplete);
	}
	
	private void OnTrigger(LWF.Movie movie, LWF.Button button)
	{
		lwfObject.ClearEventHandler("trigger");
		if(onTrigger != null)
		{
			onTrigger();
		}
	}
	
	private void OnComplete(LWF.Movie movie, LWF.Button button)
	{
		lwfObject.ClearEventHandler("complete");
		Destroy(gameObject);
	}
}
