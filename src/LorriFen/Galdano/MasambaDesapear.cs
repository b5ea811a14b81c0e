/*
 * Any collider entering this trigger, whatever its tag, hides the combined character object and
 * sets the main camera's far clip plane to 384.7.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
public class MasambaDesapear : MonoBehaviour
{
    public GameObject masambaObect;
    public GameObject bookObect;
    public GameObject baldwinAndJelena;

    private void OnTriggerEnter2D(Collider2D col)
    {
        baldwinAndJelena.SetActive(false);
        Camera.main.farClipPlane = 384.7f;
    }
}
}
