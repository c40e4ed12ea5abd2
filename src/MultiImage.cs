/*
 * Shows the sprite at index on this object's Image. An out-of-range index is stored but leaves the
 * sprite unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class MultiImage : MonoBehaviour
{
	
	[SerializeField]
	private Sprite[] spriteList;
	private int _index;
	
	public int index
	{
		get
		{
			return _index;
		}
		set
		{
			_index = value;
			if(spriteList != null && value >= 0 && value < spriteList.Length)
			{
				GetComponent<Image>().sprite = spriteList[value];
			}
		}
	}
}
