/*
 * Drives the upgrade screen, a grid of branches by levels where gems buy the next level of a
 * branch. Awake caches the level and line transforms in two [branch, level] arrays, and every
 * other method indexes those arrays. OnEnable wires the buttons, draws the grid, selects Gold
 * level 1 and may start a first-time tutorial. Clicking a level moves the selection that
 * ShowDetails renders, and Upgrade spends gems, redraws and saves.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class WindowUpgrades : MonoBehaviour {
	[SerializeField] private GameObject tutorial;

	UpgradeTree.Branch selectedBranchId;
	int selectedLevel;
	Transform[,] transformLevelList;
	Transform[,] transformLineList;

	void Awake() {
		Transform display = transform.FindChild("Upgrades Display");
		// Arrays have MaxLevel+1 columns so they can be indexed directly by 1-based level; column
		// 0 is never filled.
		transformLevelList = new Transform[UpgradeTree.TotalBranches,UpgradeTree.MaxLevel+1];
		transformLineList = new Transform[UpgradeTree.TotalBranches,UpgradeTree.MaxLevel+1];
		for (int i=0; i<UpgradeTree.TotalBranches; i++) {
			for (int j=1; j<=UpgradeTree.MaxLevel; j++) {
				// These hierarchy paths must match the ones OnClickLevel parses back into a branch
				// and level.
				transformLevelList[i,j] = display.Find("Upgrade Tree " + i + "/Container/Levels/Level " + j);
				transformLineList[i,j] = display.Find("Upgrade Tree " + i + "/Container/Lines/Line " + j);
			}
		}
	}

	void OnEnable() {
		// set listeners
		for (int i=0; i<UpgradeTree.TotalBranches; i++) {
			UpgradeTree.Branch branch = (UpgradeTree.Branch) i;
			for (int j=1; j<=UpgradeTree.MaxLevel; j++) {
				// Locked ability branches hide their cost, lines and notifications and get no
				// click listener, so their cells cannot be selected.
				if (IsLocked(branch)) {
					transformLineList[i,j].gameObject.SetActive(false);
					transformLevelList[i,j].FindChild("Notification").gameObject.SetActive(false);
					transformLevelList[i,j].Find("Cost").gameObject.SetActive(false);

					transformLevelList[i,j].GetComponent<Button>().interactable = false;
				}
				else {
					transformLevelList[i,j].Find("Cost").gameObject.SetActive(true);
					transformLevelList[i,j].Find("Cost/Text").GetComponent<Text>().text = UpgradeTree.GetCost((UpgradeTree.Branch) i, j).ToString();
					transformLevelList[i,j].GetComponent<Button>().interactable = true;
					// Listeners are added on every enable and removed in OnDisable; without that
					// removal they would stack and fire several times per click.
					transformLevelList[i,j].GetComponent<Button>().onClick.AddListener(OnClickLevel);
				}
			}
			// set colors
			if (!IsLocked(branch)) {
				transform.Find("Upgrades Display/Upgrade Tree " + i + "/Icon").GetComponent<MultiImage>().index = i;
			}
		}
		transform.Find("Details/Button Upgrade").GetComponent<Button>().onClick.AddListener(OnClickUpgrade);
		transform.Find("Details/Button Reset").GetComponent<Button>().onClick.AddListener(OnClickReset);

		ShowUpgrades();
		// Always opens on Gold level 1, which also draws the details panel.
		SelectUpgrade(UpgradeTree.Branch.Gold, 1);
		
		CheckTutorial();
	}
	void OnDisable() {
		// remove listeners
		for (int i=0; i<UpgradeTree.TotalBranches; i++) {
			for (int j=1; j<=UpgradeTree.MaxLevel; j++) {
				transformLevelList[i,j].GetComponent<Button>().onClick.RemoveListener(OnClickLevel);
			}
		}
		transform.Find("Details/Button Upgrade").GetComponent<Button>().onClick.RemoveListener(OnClickUpgrade);
		transform.Find("Details/Button Reset").GetComponent<Button>().onClick.RemoveListener(OnClickReset);
	}

	void ShowUpgrades() {
		for (int i=0; i<UpgradeTree.TotalBranches; i++) {
			UpgradeTree.Branch branch = (UpgradeTree.Branch) i;
			int level = UpgradeTree.GetLevel(branch);
			// Unowned levels use a second block of sprites that sits TotalBranches*MaxLevel
			// entries after the owned ones.
			int offset = UpgradeTree.TotalBranches * UpgradeTree.MaxLevel; // offset color amount

			for (int j=1; j<=UpgradeTree.MaxLevel; j++) {
				if (!IsLocked(branch)) {
					// Sprite index is i*MaxLevel + (j-1); for example, branch 1 level 2 gives
					// MaxLevel+1.
					int index = i * UpgradeTree.MaxLevel + (j-1);

					if (level < j) {
						transformLevelList[i,j].GetComponent<MultiImage>().index = index + offset;
						transformLineList[i,j].gameObject.SetActive(false);
						// The notification marks only the next buyable level (level+1), and only
						// while current gems cover its cost.
						if (j == level+1 && UpgradeTree.GetCost((UpgradeTree.Branch) i, j) <= Data.GetGem()) {
							transformLevelList[i,j].FindChild("Notification").gameObject.SetActive(true);
						} else {
							transformLevelList[i,j].FindChild("Notification").gameObject.SetActive(false);
						}
					}
					else {
						transformLevelList[i,j].GetComponent<MultiImage>().index = index;
						transformLineList[i,j].gameObject.SetActive(true);
						transformLevelList[i,j].FindChild("Notification").gameObject.SetActive(false);
					}
				}
			}
		}
	}

	void SelectUpgrade(UpgradeTree.Branch branch, int level) {
		selectedBranchId = branch;
		selectedLevel = level;
		for (int i=0; i<UpgradeTree.TotalBranches; i++) {
			for (int j=1; j<=UpgradeTree.MaxLevel; j++) {
				// Exactly one cell, the selected branch and level, shows its Selection highlight.
				transformLevelList[i,j].FindChild("Selection").gameObject.SetActive(i == (int)branch && j == level);
			}
		}

		ShowDetails();
	}

	void ShowDetails() {
		Transform details = transform.FindChild("Details");

		Transform transformIcon;
		// A level beyond the owned one shows the locked icon; the other icon is hidden first so
		// only one is ever active.
		if (UpgradeTree.GetLevel(selectedBranchId) < selectedLevel) {
			details.FindChild("Icon Unlocked").gameObject.SetActive(false);
			transformIcon = details.FindChild("Icon Locked");
		}
		else {
			details.FindChild("Icon Locked").gameObject.SetActive(false);
			transformIcon = details.FindChild("Icon Unlocked");
		}
		transformIcon.gameObject.SetActive(true);
		// Uses the same index as ShowUpgrades but without the unowned offset.
		transformIcon.GetComponent<MultiImage>().index = (int) selectedBranchId * UpgradeTree.MaxLevel + (selectedLevel-1);

		details.FindChild("Text Gem").GetComponent<Text>().text = GlobalServices.ShowDigit(Data.GetGem(), 2);
		details.FindChild("Text Title").GetComponent<Text>().text = UpgradeTree.GetTitle(selectedBranchId, selectedLevel).ToUpper();
		details.FindChild("Text Description").GetComponent<Text>().text = UpgradeTree.GetDescription(selectedBranchId, selectedLevel);

		Transform costDisplay = details.FindChild("Cost Display");
		if (selectedLevel > UpgradeTree.GetLevel(selectedBranchId)) {
			int cost = UpgradeTree.GetCost(selectedBranchId, selectedLevel);
			costDisplay.gameObject.SetActive(true);
			costDisplay.FindChild("Text").GetComponent<Text>().text = cost.ToString();
			details.FindChild("Button Upgrade").gameObject.SetActive(true);
			// Levels further ahead still show their cost, but only the immediate next level, and
			// only when affordable, can be bought.
			details.FindChild("Button Upgrade").GetComponent<Button>().interactable = (selectedLevel == UpgradeTree.GetLevel(selectedBranchId)+1 && cost <= Data.GetGem());
		}
		else {
			costDisplay.gameObject.SetActive(false);
			details.FindChild("Button Upgrade").gameObject.SetActive(false);
		}
	}

	bool IsLocked(UpgradeTree.Branch branch) {
		// Only the three ability branches can be locked; subtracting 3 from the branch number
		// gives the matching Ability.Id.
		if (branch == UpgradeTree.Branch.Ability1 || branch == UpgradeTree.Branch.Ability2 || branch == UpgradeTree.Branch.Ability3) {
			return !Ability.IsUnlocked((Ability.Id) ((int) branch - 3));
		}
		return false;
	}

	void OnClickLevel() {
		// branch
		string parent = EventSystem.current.currentSelectedGameObject.transform.parent.parent.parent.name;
		UpgradeTree.Branch branch = (UpgradeTree.Branch) (int.Parse(GlobalServices.Substring(parent, "Upgrade Tree ")));

		// level
		string name = EventSystem.current.currentSelectedGameObject.transform.name;
		int level = int.Parse(GlobalServices.Substring(name, "Level "));

		// select
		SelectUpgrade(branch, level);

		Audio.PlaySfx("sfx click 2");
	}
	void OnClickUpgrade() {
		UpgradeTree.LevelUp(selectedBranchId);
		// The cost is read with selectedLevel, which LevelUp does not change, so the charge is the
		// price of the level just bought.
		Data.UseGem(UpgradeTree.GetCost(selectedBranchId, selectedLevel));
		ShowUpgrades();
		ShowDetails();
		// At max level the selection stays on the bought level, and the ShowDetails call above
		// redraws it as owned; otherwise selection moves on to the next level.
		if (!UpgradeTree.IsMaxLevel(selectedBranchId)) {
			SelectUpgrade(selectedBranchId, selectedLevel + 1);
		}

		Audio.PlaySfx("sfx upgrade tree");
		CheckTutorialCompletion();

		// omniata tracking
		const string OMNIATA_KEY_UPGRADE = "upgrade_tree";
		var bundle = new Dictionary<string, string>();
		// The branch is reported 1-based, and the level is the new level after LevelUp.
		bundle.Add("branch", ((int)selectedBranchId+1).ToString());
		bundle.Add("level", UpgradeTree.GetLevel(selectedBranchId).ToString());
		OmniataSDK.Omniata.Instance.TrackOm(OMNIATA_KEY_UPGRADE, bundle);

		// Saved last, so both the level-up and the gem deduction are included.
		Data.Save();
	}
	void OnClickReset() {
		// The selection is kept, so the redraw shows the same branch and level against the reset
		// data.
		Data.Reset();
		Data.Save();
		ShowUpgrades();
		ShowDetails();

		Audio.PlaySfx("sfx click");
	}

	void CheckTutorial() {
		// Shown until the first upgrade is bought; the buttons' components are disabled rather
		// than made non-interactable, so they look normal but ignore clicks, which leaves Upgrade
		// as the way forward.
		if (!Data.tutorialUpgradeIntroduced) {
			// disable level buttons, reset, close & settings
			for (int i=0; i<UpgradeTree.TotalBranches; i++) {
				for (int j=1; j<=UpgradeTree.MaxLevel; j++) {
					transformLevelList[i,j].GetComponent<Button>().enabled = false;
				}
			}
			transform.Find("Details/Button Reset").GetComponent<Button>().enabled = false;
			transform.FindChild("Button Close").GetComponent<Button>().enabled = false;
			// GameObject.Find searches the whole scene by name and finds only active objects.
			GameObject.Find("Button Settings").GetComponent<Button>().enabled = false;

			// show tutorial tween
			tutorial.SetActive(true);
			tutorial.GetComponent<TutorialTween>().Show(1);
		}
	}
	void CheckTutorialCompletion() {
		// Runs on the first purchase while the flag is still false and undoes everything
		// CheckTutorial disabled.
		if (!Data.tutorialUpgradeIntroduced) {
			// enable level buttons, reset, close & settings
			for (int i=0; i<UpgradeTree.TotalBranches; i++) {
				for (int j=1; j<=UpgradeTree.MaxLevel; j++) {
					transformLevelList[i,j].GetComponent<Button>().enabled = true;
				}
			}
			transform.Find("Details/Button Reset").GetComponent<Button>().enabled = true;
			transform.FindChild("Button Close").GetComponent<Button>().enabled = true;
			GameObject.Find("Button Settings").GetComponent<Button>().enabled = true;

			// hide tutorial tween
			tutorial.GetComponent<TutorialTween>().Hide();
			
			// Set before OnClickUpgrade calls Data.Save, so the tutorial does not show on the next
			// enable.
			Data.tutorialUpgradeIntroduced = true;
		}
	}
}
