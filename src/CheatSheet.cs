using UnityEngine;

public class CheatSheet : MonoBehaviour
{
	//When on, the gunner keeps firing at the locked target
	static public bool autoShoot = true;
}
