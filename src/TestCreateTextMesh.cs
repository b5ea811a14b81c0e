/*
 * From an Inspector context-menu action on the text field, creates one TextMesh object per
 * space-separated word and places them in a row along X.
 */
using UnityEngine;

public class TestCreateTextMesh : MonoBehaviour {

    /// <summary>
    /// The context menu item calls createParagragh by name.
    /// </summary>
    [ContextMenuItem("create paragraph", "createParagragh")]
    public string text;

    void createParagragh()
    {
        text = text.Trim();
        // The text is split on single spaces, so two spaces in a row produce an empty word and an
        // empty object.
        string[] words = text.Split(' ');
        GameObject wordObject;
        float size = 8;
        // Words are placed 8 units apart starting at X = -10, so three words sit at -10, -2 and 6.
        float offset = -10;
        for (int i=0; i < words.Length;i++ )
        {
            wordObject = createWordObject();
            wordObject.transform.position = new Vector3(offset, 0, 0);
            wordObject.name = words[i];
            TextMesh wordTextMesh = wordObject.GetComponent<TextMesh>();
            wordTextMesh.text = words[i];
            wordTextMesh.fontSize = 20;
            offset += size;
        }

    }
	
	GameObject createWordObject()
    {
        GameObject wordObject = new GameObject("base object");
        TextMesh wordTextMesh = wordObject.AddComponent<TextMesh>() as TextMesh;
        wordTextMesh.alignment = TextAlignment.Center;
        wordTextMesh.anchor = TextAnchor.MiddleCenter;
        return wordObject;
    }
}
