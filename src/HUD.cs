/*
 * On start, sizes the horizontal padding of four bottom HUD layout groups from the camera width
 * and hides the item button's selection marker. Wider screens get more padding, which narrows the
 * content.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class HUD : MonoBehaviour
{
	
	public Button buttonPause;
	public Button buttonItems;
	public Button[] buttonItemList;
	public Button[] buttonAbilityList;
	public Text textLife;
	public Text textAmmo;
	public Text textStage;
	public Image progressBar;
	public Text textBossName;
	public Image bossHpBar;
	
	private void Start()
	{
		var canvasWidth = MainCamera.GetWidth();
		// Padding grows linearly once the width passes 14.4: a width of 19.2 gives 4.8 * 100 / 9.6
		// = 50. Any width below 14.4 gives a negative value.
		var paddingValue = (int)((canvasWidth - 14.4f) * 100f / 9.6f);
		var parentGameObject = transform.FindChild("Bottom");
		var abilityLayout = parentGameObject.FindChild("Ability Display").GetComponent<HorizontalLayoutGroup>();
		var lifeLayout = parentGameObject.FindChild("Life Display").GetComponent<GridLayoutGroup>();
		var ammoLayout = parentGameObject.FindChild("Ammo Display").GetComponent<GridLayoutGroup>();
		var stageLayout = parentGameObject.FindChild("Stage Display").GetComponent<HorizontalLayoutGroup>();
		// Left and right padding get the same value, so each group stays centered.
		System.Action<LayoutGroup, int> ApplyPadding = (layout, value) => {layout.padding.right = layout.padding.left = value;};
		ApplyPadding(stageLayout, paddingValue);
		ApplyPadding(ammoLayout, paddingValue);
		ApplyPadding(lifeLayout, paddingValue);
		// The ability row gets half the padding of the others, 25 in the 19.2 example.
		ApplyPadding(abilityLayout, paddingValue / 2);
		//Item button selection setup
		buttonItems.transform.FindChild("Selection").gameObject.SetActive(false);
	}
}
