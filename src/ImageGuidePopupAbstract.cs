/*
 * Declares the paging popup contract: setters for the texts, folder and file pattern, Prev and
 * Next click handlers, and a LoadContent hook that draws the current page.
 */
using UnityEngine;
public abstract class ImageGuidePopupAbstract : PopupPageContainer
{
    protected abstract void LoadContent();
    public abstract void OnClick_Prev();
    public abstract void OnClick_Next();
    public abstract void SetTitleLabelText(string _text);
    public abstract void SetPreLabelText(string _text);
    public abstract void SetNextLabelText(string _text);
    public abstract void SetDirName (string _text);
    public abstract void SetFilesSearchPattern(string _text);
}
