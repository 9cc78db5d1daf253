/*
 * One option in a prompt. Its adapter holds a title, a target component and a method name. The
 * layout shows the title and renames the object after it. A click calls the method by name on the
 * target through Unity's SendMessage and then hides the prompt.
 */
using UnityEngine;
using System;

public class GO_PromptCell : GraphicalObject
{
	public GO_Prompt go_Prompt;
	public Adapter_PromptCell AdapterPromptCell;
	public Layout_PromptCell LayoutC_PromptCell;

	protected override void OnInit()
	{
		LayoutC_PromptCell.GO = LayoutC_PromptCell.go = this;
		this.Layout = LayoutC_PromptCell;
	}
	
	public void OnClick()
	{
		// When no target is set, the click only hides the prompt.
		if(AdapterPromptCell.exeTarget != null)
			AdapterPromptCell.exeTarget.SendMessage(AdapterPromptCell.method);

		go_Prompt.Hide();
	}
}

[Serializable]
public class Adapter_PromptCell : Adapter
{
	public string title;
	public string method;
	public MonoBehaviour exeTarget;
	
	public Adapter_PromptCell(string gTitle, MonoBehaviour gExeTarget, string gMethod)
	{
		Name = title = gTitle;
		exeTarget = gExeTarget;
		method = gMethod;
	}
}

[Serializable]
public class Layout_PromptCell : LayoutCell
{
	internal GO_PromptCell go;
	public UILabel lb;
	
	protected override void OnOnDoLayout ()
	{
		// The typed adapter field is refreshed from the base Adapter property before the title is
		// read.
		go.AdapterPromptCell = (Adapter_PromptCell)go.Adapter;
		
		string lbTitle = go.AdapterPromptCell.title;
		lb.text = lbTitle;
		
		go.name = lbTitle;
	}
}
