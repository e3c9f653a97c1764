/*
 * Shows a tutorial message; Awake caches the Message label so that Setup can replace its text.
 */
using UnityEngine;


public class Menu_TutorialDialog : GARRILIX_Menu
{
    public SpriteText Message;
    
    private SpriteText mMessage;
    
	public Menu_TutorialDialog() : base() {}
	
	protected override void Awake()
	{
        base.Awake();
        this.mMessage = this.Message;
	}
    
    public void Setup( string iMessage )
    {
        this.mMessage.Text = iMessage;
    }
}
