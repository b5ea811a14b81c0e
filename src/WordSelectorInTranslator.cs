/*
 * Makes a word in the translator view clickable. Each click toggles selection, draws an underline
 * with the LineRenderer, and registers or unregisters the word with the TranslatorUtility given to
 * initialize. setTranslationData marks the word as interactive when its colour tag is not white,
 * tints it, links it to the shared InteractiveWord, and shows a small IMGUI window above it that
 * holds the original text. OnGUI draws the window while it is visible, and an Invoke hides it one
 * second later unless it was shown locked. Awake has to run before initialize or
 * setTranslationData, because both use the components it caches.
 */
using UnityEngine;

/// <summary>
/// RequireComponent makes Unity add a LineRenderer, which Awake caches and showSelectionLines uses
/// to draw the underline.
/// </summary>
[RequireComponent(typeof(LineRenderer))]
public class WordSelectorInTranslator : MonoBehaviour
{
    private TextMesh _textMesh;
    private string _originalText = string.Empty;
    private string _color = string.Empty;
    private TranslatorUtility _utility;
    private LorriFen.Galdano.Word _word;
    private LineRenderer _lineRenderer;
    private Collider2D _collider;
    private TranslatorWriterUtility.InteractiveWord _interactiveWordReference;
    private bool _selected;

    /// <summary>
    /// True while OnGUI should draw the hover window. It is cleared by hideInfoWindow, by white
    /// data and by showReferencedWord(false).
    /// </summary>
    private bool _showHooverWindow;

    private bool _isInteractiveWord;

    private Rect _hooverWindowPosition;
    private float _windowWidth;
    /// <summary>
    /// Fixed window height in GUI pixels; the window's top sits this far above the word's screen
    /// point.
    /// </summary>
    private const float WINDOW_HEIGHT = 30;

    private bool _overInfoWindow;
    private int _outsideInfoWindowCount;

    private GUIContent _windowContent;

    private bool _lockInfoWindow;

    public bool selected { get { return _selected; } }
    public bool isInteractiveWord { get { return _isInteractiveWord; } }
    public string originalText { get { return _originalText; } }
    public string color { get { return _color; } }
    public LorriFen.Galdano.Word word { get { return _word; } }
    /// <summary>
    /// Reports the tint that setTranslationData last applied: white, green or red.
    /// </summary>
    public Color textMeshColor { get { return _textMesh.color; } }

    void Awake()
    {
        _textMesh = GetComponent<TextMesh>();
        _word = GetComponent<LorriFen.Galdano.Word>();
        _lineRenderer = GetComponent<LineRenderer>();
        
    }

    /// <summary>
    /// Enables the collider so that OnMouseDown can fire, hides the underline and the window, and
    /// cancels any pending hideInfoWindow. It has to be called before the word is clicked, because
    /// OnMouseDown uses _utility.
    /// </summary>
    public void initialize(TranslatorUtility utility)
    {
        _utility = utility;
        GetComponent<Collider2D>().enabled = true;
        _lineRenderer.enabled = false;
        _showHooverWindow = false;
        _outsideInfoWindowCount = 0;
        _lockInfoWindow = false;
        CancelInvoke();
    }

    /// <summary>
    /// Cancels a pending hideInfoWindow call; the visibility flags keep their current values.
    /// </summary>
    public void finalize()
    {
        CancelInvoke();
    }

    public void setTranslationData(TranslatorWriterUtility.InteractiveWord interactiveWord)
    {
        string originalText = interactiveWord.originalText;
        string color = interactiveWord.color;

        // White means no related word. The word is reset to plain, unselected and non-interactive,
        // and is unlinked from the InteractiveWord it held. _color keeps its previous value in
        // this branch.
        if (color == WordTranslatorColor.WHITE)
        {  //No tiene configurada ninguna palabra para relacionar            
            _originalText = string.Empty;
            _selected = false;
            _isInteractiveWord = false;
            _textMesh.color = Color.white;
            showSelectionLines(false);
            _showHooverWindow = false;
            // Removes this word from the stored InteractiveWord only when that InteractiveWord has
            // a referencedWords list.
            if (_interactiveWordReference.referencedWords != null)
            {
                _interactiveWordReference.removeReference(this);
            }
        }
        else
        {//Tiene asignada una palabra > es interactiva            
            _originalText = originalText;
            _color = color;
            _isInteractiveWord = true;

            // Clears any underline, then opens the hover window with a one-second auto-hide.
            // _isInteractiveWord is set first, because showReferencedWord returns early without
            // it.
            showSelectionLines(false);
            showReferencedWord(true);

            _selected = false;

            // Stores the InteractiveWord and registers this word with it; the white branch removes
            // this same reference later.
            _interactiveWordReference = interactiveWord;
            _interactiveWordReference.addReference(this);

            Vector3 screenPos = Camera.main.WorldToScreenPoint(this.transform.position);

            screenPos.y = Screen.height - screenPos.y;

            _windowContent = new GUIContent(_originalText);
            GUIStyle style = GUI.skin.window;
            Vector2 sizeContent = style.CalcSize(_windowContent);
            _windowWidth = sizeContent.x;

            _hooverWindowPosition = new Rect(screenPos.x - _windowWidth * 0.5f, screenPos.y - WINDOW_HEIGHT, _windowWidth, WINDOW_HEIGHT);
            
            // Only green and red change the tint. Any other non-white tag still marks the word as
            // interactive but leaves the previous text colour.
            switch (_color)
            {
                case WordTranslatorColor.GREEN:
                    _textMesh.color = Color.green;
                    break;
                case WordTranslatorColor.RED:
                    _textMesh.color = Color.red;
                    break;
            }
        }
    }

    /// <summary>
    /// Unity calls this when the collider is clicked. Each click flips the selection, so two clicks
    /// register the word and then unregister it.
    /// </summary>
    void OnMouseDown()
    {        
        Debug.Log("Mouse Down sobre la palabra " + _textMesh.text);
        _selected = !_selected;
        showSelectionLines(_selected);

        if (_selected)
        {
            _utility.registerSelectedWord(this);
        }
        else
        {
            _utility.unregisterSelectedWord(this);
        }
    }
    
    /// <summary>
    /// The underline runs between the Word's left and right side positions at width 2. Hiding only
    /// disables the renderer and leaves the points as they were.
    /// </summary>
    private void showSelectionLines(bool show)
    {
        _lineRenderer.enabled = show;

        if (show)
        {
            _lineRenderer.SetPosition(0, _word.leftSidePosition);
            _lineRenderer.SetPosition(1, _word.rightSidePosition);
            _lineRenderer.startWidth = _lineRenderer.endWidth = 2.0f;
        }
    }

    /// <summary>
    /// Does nothing for non-interactive words. Showing the window recomputes its rectangle from the
    /// word's current screen position.
    /// </summary>
    public void showReferencedWord(bool show, bool lockInfoWindow = false)
    {
        if (!_isInteractiveWord)
        {
            return;
        }

        if (show)
        {
            Vector3 screenPos = Camera.main.WorldToScreenPoint(this.transform.position);

            // Screen y counts up from the bottom while GUI rects count down from the top, so y is
            // flipped. For example, with Screen.height 1080 and the word at screen y 800, the GUI
            // y is 280, the window top is 250 with height 30, and the window is centred by
            // subtracting half the measured width.
            screenPos.y = Screen.height - screenPos.y;

            _windowContent = new GUIContent(_originalText);
            GUIStyle style = GUI.skin.window;
            Vector2 sizeContent = style.CalcSize(_windowContent);
            _windowWidth = sizeContent.x;
            
            _hooverWindowPosition = new Rect(screenPos.x - _windowWidth * 0.5f, screenPos.y - WINDOW_HEIGHT, _windowWidth, WINDOW_HEIGHT);
        }

        _showHooverWindow = show;
        // An unlocked show schedules hideInfoWindow after one second. A locked show, or hiding,
        // cancels every pending Invoke on this component. Repeated unlocked shows queue several
        // hides, and the earliest one to fire hides the window.
        if (show && !lockInfoWindow)
        {
            Invoke("hideInfoWindow", 1.0f);
        }
        else
        {
            CancelInvoke();
        }
    }

    private void hideInfoWindow()
    {
        _showHooverWindow = false;
    }

    /// <summary>
    /// The Word's id is used as the IMGUI window id. IMGUI needs distinct ids, so words sharing an
    /// id would interfere with each other's windows.
    /// </summary>
    void OnGUI()
    {
        if (_isInteractiveWord && _showHooverWindow)
        {
            GUILayout.Window(_word.id, _hooverWindowPosition, windowFunction, new GUIContent(_originalText), GUILayout.Width(_windowWidth), GUILayout.MaxHeight(WINDOW_HEIGHT));
        }
    }

    /// <summary>
    /// The body is an empty label; the original text appears as the window title.
    /// </summary>
    private void windowFunction(int windowID)
    {
        GUILayout.Label(string.Empty);
    }
    
}
