using UnityEngine;

public class ShowFrames : MonoBehaviour {

	private TextMesh _text;

	public float m_refreshTime = 0.5f;

	private int m_frameCounter = 0;
	private float m_timeCounter = 0.0f;
	private float m_lastFramerate = 0.0f;

	void Start () 
	{
		_text = GetComponent<TextMesh>();
		GetComponent<MeshRenderer>().sortingLayerName = "FirstPlane";
	}

	// Update is called once per frame
	void Update () {

		// Counts frames until m_refreshTime has passed, then shows frames divided by time. For
		// example, 30 frames over 0.5 s gives 60.
		if( m_timeCounter < m_refreshTime )
		{
			m_timeCounter += Time.deltaTime;
			m_frameCounter++;
		}
		else
		{
			//This code will break if you set your m_refreshTime to 0, which makes no sense.
			m_lastFramerate = (float)m_frameCounter/m_timeCounter;
			m_frameCounter = 0;
			m_timeCounter = 0.0f;
		}

		_text.text = m_lastFramerate.ToString();
	}
}
