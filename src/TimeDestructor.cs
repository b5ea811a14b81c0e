/*
 * Ends an object after a delay: it destroys the object when it is not pooled and otherwise
 * deactivates it, with each new pooled timer replacing the pending one.
 */
using UnityEngine;

public class TimeDestructor : MonoBehaviour {

    public void cancelDeactiveObject()
    {
        CancelInvoke();
    }

    public void setTime(float time, bool isinPool)
    {
        if (!isinPool)
        {
            Destroy(gameObject, time);
            return;
        }
        CancelInvoke();
        Invoke("deativeObject", time);
    }

    void deativeObject()
    {
        gameObject.SetActive(false);
    }
}
