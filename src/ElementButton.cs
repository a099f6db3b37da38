/*
 * A UI button tied to one element ID: Setup stores the controller, editor, ID and label text, and
 * SelectElement passes that ID on to the editor.
 */
using UnityEngine;
using UnityEngine.UI;

public class ElementButton : MonoBehaviour
{
    public GameController game;

    public int elementID;
    public Text text;

    public PanelEditor editor;
    
    public Image foreground;

    public void Setup(GameController g, PanelEditor e, int id, string t)
    {
        this.game = g;
        this.editor = e;
        elementID = id;
        text.text = t;
    }

    public void SelectElement()
    {
        editor.SelectElement(elementID);
    }
}
