/*
 * Runs a journal window with 20 enemy slots, shown through EnemyStatus data. Awake caches each
 * slot and sets its background, thumbnail, lock overlay and clickability. While the window is
 * enabled, a click on a slot goes to OnClickEnemy, which reads the slot index from the clicked
 * object's name and calls SelectEnemy. SelectEnemy stores the id, moves the selection marker, then
 * refreshes the picture and details panels.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

// Window: Journal
public class WindowJournal : MonoBehaviour {
	/// <summary>
	/// Slot i is the child "Enemy i", and i is also used as the enemy id.
	/// </summary>
	Transform[] transformEnemyList;
	Enemy.Id selectedEnemyId;

	void Awake () {
		Transform parent = transform.FindChild("Enemies Display");

		transformEnemyList = new Transform[20];

		for (int i = 0; i < 20; i ++) {
			// Casting the slot index assumes enemy ids run 0 to 19.
			Enemy.Id enemyId = (Enemy.Id)i;

			transformEnemyList[i] = parent.FindChild("Enemy "+i);

			// Background sprite
			transformEnemyList[i].GetComponent<MultiImage>().index = (EnemyStatus.IsFlying(enemyId)) ? 1 : 0;

			// Thumbnail sprite
			transformEnemyList[i].FindChild("Image").GetComponent<MultiImage>().index = i;

			// Locked display
			transformEnemyList[i].FindChild("Locked").gameObject.SetActive((!EnemyStatus.IsIntroduced(enemyId)));

			// Button display
			transformEnemyList[i].GetComponent<Button>().interactable = EnemyStatus.IsIntroduced(enemyId);
		}
	}

	void OnEnable () {
		for (int i = 0; i < 20; i ++) {
			// Listeners are added here and removed in OnDisable, so reopening the window never
			// stacks duplicate handlers.
			transformEnemyList[i].GetComponent<Button>().onClick.AddListener(OnClickEnemy);
		}

		// Each time the window opens, the selection resets to ZombieBoy.
		SelectEnemy(Enemy.Id.ZombieBoy);
	}

	void OnDisable () {
		for (int i = 0; i < 20; i ++) {
			transformEnemyList[i].GetComponent<Button>().onClick.RemoveListener(OnClickEnemy);
		}
	}

	void SelectEnemy (Enemy.Id id) {
		selectedEnemyId = id;

		for (int i = 0; i < 20; i ++) {
			transformEnemyList[i].FindChild("Selection").gameObject.SetActive(i == (int)id);
		}

		ShowPicture();
		ShowDetails();
	}

	void ShowPicture () {
		// Index 1 is for flying enemies, matching the slot backgrounds set in Awake.
		transform.Find("Picture/Background").GetComponent<MultiImage>().index = (EnemyStatus.IsFlying(selectedEnemyId)) ? 1 : 0;
		transform.Find("Picture/Thumbnail").GetComponent<MultiImage>().index = (int)selectedEnemyId;
	}

	void ShowDetails () {
		Transform parent = transform.FindChild("Details");

		// Name
		parent.FindChild("Text Name").GetComponent<Text>().text = EnemyStatus.GetName(selectedEnemyId).ToUpper();

		// Description
		parent.FindChild("Text Description").GetComponent<Text>().text = EnemyStatus.GetDescription(selectedEnemyId);

		// Status
		parent.Find("Status/Status 0/Text").GetComponent<Text>().text = EnemyStatus.GetStatusValue(selectedEnemyId, EnemyStatus.Status.Hp).ToString();
		parent.Find("Status/Status 1/Text").GetComponent<Text>().text = EnemyStatus.GetStatusValue(selectedEnemyId, EnemyStatus.Status.Damage).ToString();
		parent.Find("Status/Status 2/Text").GetComponent<Text>().text = EnemyStatus.GetSpeedCategory(selectedEnemyId);
	}

	//************************************
	// Events
	//************************************

	void OnClickEnemy () {
		string name = EventSystem.current.currentSelectedGameObject.name;

		// The prefix matches the slot names from Awake; text that isn't an integer makes int.Parse
		// throw.
		Enemy.Id id = (Enemy.Id)(int.Parse(GlobalServices.Substring(name, "Enemy ")));

		SelectEnemy(id);

		// AUDIO
		Audio.PlaySfx("sfx click 2");
		// END AUDIO
	}
}
