/*
 * Makes the camera follow the player's horizontal progress along a stretch. The player's x between
 * two markers becomes a percentage, which picks a point on the line between two camera markers,
 * and the camera eases toward that point each frame. Start caches the four marker positions and
 * the camera's own position, so markers moved later have no effect. totalDistance sums the
 * per-axis gaps along the points array and is only logged.
 */
using UnityEngine;


public class CameraTraslate : MonoBehaviour {

    public Transform player;

    public Transform startPlayer;
    public Transform endPlayer;

    public Transform startCamera;
    public Transform endCamera;



    private float startTime;
    private float journeyLength;




    Vector3 _posInitPlayer;
    Vector3 _posFinalPlayer;

    Vector3 _posInitCamera;
    Vector3 _posFinalCamera;

    Vector3 _pos;



    public Transform[] points;

     
    public float speed = 1.0f; // Speed in Units per second 
    // Use this for initialization
    void Start () {

        _pos = transform.position;


        float dist = Mathf.Abs (startPlayer.position.x - endPlayer.position.x);


        Debug.Log ("Distance: "+ totalDistance());




        _posInitPlayer = startPlayer.position;
        _posFinalPlayer = endPlayer.position;

        _posInitCamera = startCamera.position;
        _posFinalCamera = endCamera.position;


        Debug.Log("PosFinalCamera: " + _posFinalCamera);
        Debug.Log("PosInitCamera: " + _posInitCamera);
    }
	
	// Update is called once per frame
	void Update () {


        // The progress divides by the span between the start x and the end x.
        // Example: player x 50 with start x 0 and end x 200 gives 25 percent.
        float percent = 100 * (player.position.x - _posInitPlayer.x) / (_posFinalPlayer.x - _posInitPlayer.x);


        // Clamping keeps the camera between its two markers when the player is before the start or
        // past the end; getPercent maps 130 to 100 and -5 to 0.
        percent = getPercent(percent);


        // Linear interpolation between the camera markers: at 25 percent, with camera x going from
        // 0 to 400, the target x is 100.
        float x = _posInitCamera.x + percent * (_posFinalCamera.x - _posInitCamera.x) / 100;
        float y = _posInitCamera.y + percent * (_posFinalCamera.y - _posInitCamera.y) / 100;


        // The camera moves only a hundredth of the remaining gap per frame, so it eases in: a gap
        // of 100 gives a step of 1, then 0.99. z stays as it was read in Start.
        _pos.x += ( x - transform.position.x)/100;
        _pos.y += (y - transform.position.y) / 100;
        transform.position = _pos;


    }

    float getPercent(float percent){

        if(percent>100){
            return 100;
        }else if(percent < 0){
            return 0;
        }


        return percent;

    }


    Vector3 totalDistance(){


        
        float x = 0;
        float y = 0;

        // Adds the absolute x and y gaps between consecutive points. Points (0,0), (3,4), (1,4)
        // give (5,4), and fewer than two points give zero; the Vector2 becomes a Vector3 with z 0.
        for (int i = 0; i + 1 < points.Length; i++){
            x += Mathf.Abs(points[i].position.x - points[i + 1].position.x);
            y += Mathf.Abs(points[i].position.y - points[i + 1].position.y);
        } 


        return new Vector2(x, y);


    }
}
