/*
 * Loads every dialog line from the XML/Dialog resource into tables indexed by dialog type, dialog
 * number and line, then steps through one dialog at a time. LoadData must run before Start. Start
 * picks the dialog, ProceedLine advances until IsComplete, and GetCharId and GetText read the
 * current line. Those two must not be called once the dialog is complete, because lineIndex then
 * equals the line count.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Xml.Linq;

public class Dialog
{
	
	public enum Type
	{
		Opening,
		OpeningBoss,
		ClosingBoss
	}
	
	public enum CharId
	{
		Gunner,
		Sniper,
		Rocketeer,
		Boss,
		Soldier
	}
	
	public const int TotalOpenings = 29;
	public const int TotalOpeningBossScenes = 6;
	public const int TotalClosingBossScenes = 3;
	
	//Static
	static private CharId[][][] charIdList;
	static private string[][][] textList;
	
	//Current dialog
	static private Type dialogType;
	static private int dialogIndex;
	static private int lineIndex;
	
	static public void LoadData()
	{
		charIdList = new CharId[3][][];
		textList = new string[3][][];
		
		var xmlAsset = (TextAsset)Resources.Load("XML/Dialog");
		var xmlDocument = XDocument.Parse(xmlAsset.text);
		
		LoadDialogList(Type.Opening, xmlDocument.Root.Elements("opening"), TotalOpenings);
		LoadDialogList(Type.OpeningBoss, xmlDocument.Root.Elements("openingboss"), TotalOpeningBossScenes);
		LoadDialogList(Type.ClosingBoss, xmlDocument.Root.Elements("closingboss"), TotalClosingBossScenes);
	}
	
	static private void LoadDialogList(Type type, System.Collections.Generic.IEnumerable<XElement> xmlDialogList, int total)
	{
		charIdList[(int)type] = new CharId[total][];
		textList[(int)type] = new string[total][];
		for(var index=0;index<total;index++)
		{
			// Takes the first total elements with this name in document order. If there are fewer
			// than total, ElementAt throws.
			var xmlLineList = xmlDialogList.ElementAt(index).Elements("line");
			var count = xmlLineList.Count();
			charIdList[(int)type][index] = new CharId[count];
			textList[(int)type][index] = new string[count];
			for(var line=0;line<count;line++)
			{
				var xmlLine = xmlLineList.ElementAt(line);
				// After trimming, the char attribute must match a CharId name exactly, including
				// case, or Enum.Parse throws.
				charIdList[(int)type][index][line] = (CharId)Enum.Parse(typeof(CharId), xmlLine.Attribute("char").Value.Trim());
				textList[(int)type][index][line] = xmlLine.Value.Trim();
			}
		}
	}
	
	//Opening: the dialog of the selected stage; boss dialogs: the dialog of the given scene
	static public void Start(Type type, int scene = 0)
	{
		dialogType = type;
		// Stage numbers start at 1, so stage 1 uses opening dialog 0.
		dialogIndex = type == Type.Opening ? Stage.GetSelectedStage() - 1 : scene;
		lineIndex = 0;
	}
	
	static public void ProceedLine()
	{
		if(!IsComplete())
		{
			lineIndex += 1;
		}
	}
	
	static public bool IsComplete()
	{
		return lineIndex >= textList[(int)dialogType][dialogIndex].Length;
	}
	
	static public Type GetDialogType()
	{
		return dialogType;
	}
	
	static public CharId GetCharId()
	{
		return charIdList[(int)dialogType][dialogIndex][lineIndex];
	}
	
	static public string GetText()
	{
		return textList[(int)dialogType][dialogIndex][lineIndex];
	}
}
