/*
 * Settings page that creates one editable cell per preset chat template during loading, then lays
 * the cells out and resets the scroll view.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ChatTemplatePage : PageControllerBase 
{
	[SerializeField] private List<ChatTemplateEditCell> cellList;
	[SerializeField] private GameObject cellPerfab;
	[SerializeField] private UIScrollView _scrollView;
	[SerializeField] private UIGrid _grid;

	public override void pageSignature()
	{
		signature = PageSignature.ChatTamplatePage;
	}

	public override void Start() 
	{
		title = Localization.Get( "ChatTemplateSettingTitle" );
	}

	protected override IEnumerator loading()  
	{
		// Parsed with no fallback, so the localized value must be an integer string.
		int count = int.Parse( Localization.Get( "chat_template_count" ) );
		for( int i = 0; i < count ; i ++ ) 
		{
			ChatTemplateEditCell cell = UnityEngine.Object.Instantiate( cellPerfab ).GetComponent<ChatTemplateEditCell>();
			if( cell != null ) 
			{
				cell.transform.parent = _grid.transform;
				cell.transform.localScale = Vector3.one;
				cell.setTemplateID( i );
				cell.name = "TemplateCell " + i.ToString( "D2" );
				cell.inputField.defaultText = Localization.Get( "chat_tips_edit" );
				cellList.Add( cell );
			}
		}

		cellList.Last( null ).isLastCell = true;
		_grid.Reposition();
		// Waits a frame between laying out the grid and resetting the scroll view, so the reset
		// uses the arranged cells.
		yield return new WaitForEndOfFrame();
		_scrollView.ResetPosition();
		yield return new WaitForEndOfFrame();
	}
}
