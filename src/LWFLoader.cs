/*
 * LWF player component that loads a movie from Resources by name. With playOnce set, it destroys
 * its parent object when the movie completes. SetLoader must register the resource loaders before
 * Load is called.
 */
using UnityEngine;
using LWF;

public class LWFLoader : LWFObject
{
	
	[SerializeField]
	private string source;
	[SerializeField]
	private bool playOnce;
	
	public static void SetLoader()
	{
		LWFObject.SetLoader(name => {
			var asset = Resources.Load(name) as TextAsset;
			if(asset == null) {
				// Returning null reports the asset as missing to LWF instead of failing here.
				return null;
			}
			return asset.bytes;
		}
		, name => {
			var asset = Resources.Load(name) as Texture2D;
			if(asset == null) 
			{
				return null;
			}
			return asset;
		}
		, null);
	}
	
	private void Start()
	{
		if(source != string.Empty)
		{
			Load(source);
		}
	}
	
	public void Load(string source)
	{
		// The name is used twice, so "Boom" resolves to "LWFAssets/Boom.swf/Boom".
		base.Load("LWFAssets/" + source + ".swf/" + source);
		if(playOnce)
		{
			AddEventHandler("complete", OnComplete);
		}
	}
	
	private void OnComplete(LWF.Movie movie, LWF.Button button)
	{
		ClearEventHandler("complete");
		// Clearing the handler first keeps it from firing again; destroying the parent removes the
		// whole effect.
		Destroy(transform.parent.gameObject);
	}
}
