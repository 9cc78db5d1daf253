/*
 * Holds a prompt's message and detail plus one button cell per title. GO_Prompt takes this object
 * from MGUI.CurPrompt when it shows.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class Adapter_Prompt : Adapter
{
	public string message;
	public string detail;

	public List<Adapter_PromptCell> curChildAdapters = new List<Adapter_PromptCell> ();
	
	public Adapter_Prompt (string gMessage, string gDetail)
	{
		message = gMessage;
		detail = gDetail;
		// The short form gets a single OK cell with no target or method.
		curChildAdapters.Add (new Adapter_PromptCell ("OK",null,null));
	}
	
	public Adapter_Prompt (bool hasCancel, string gMessage, string gDetail, string[] gTitles, MonoBehaviour[] gExeTargets, string[] gMethods)
	{
		message = gMessage;
		detail = gDetail;
		
		// gExeTargets and gMethods are read by title position, so each must be at least as long as
		// gTitles. A Cancel cell, when asked for, goes last.
		for (int n = 0; n < gTitles.Length; n ++)
			curChildAdapters.Add (new Adapter_PromptCell (gTitles[n], gExeTargets[n], gMethods[n]));
		
		if (hasCancel)
			curChildAdapters.Add (new Adapter_PromptCell (Localization.Get ("str-Cancel"), null, null));
	}
	
    protected override void OnReSet()
    {
	  curChildAdapters.Clear ();
	}
}
