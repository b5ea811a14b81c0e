/*
 * Scrolls planes made of image tiles horizontally. Each tile is marked by a left and a right
 * transform, and tiles that pass a screen limit are moved to the other end of the chain. Update
 * does nothing until the parent RunnerLevelController is found and has started movement. It then
 * moves each tile's leftPos by speed × timeSpeed × deltaTime and checks it against leftLimit or
 * rightLimit, depending on the sign of speed.
 */
using System;
using UnityEngine;
using LorriFen.Galdano;

public class ParallaxDragonRunner : MonoBehaviour
{

    [Serializable]
    public class ImageParallax
    {
        public Transform leftPos;
        public Transform rightPos;
    }

    [Serializable]
    public class PlaneParallax
    {
        public ImageParallax[] image;
        public float speed;

        public void updatePosition(float timeSpeed, Transform limitLeft, Transform limitRight)
        {
            for (int i = 0; i < image.Length; i++)
            {
                image[i].leftPos.position += Vector3.right * speed * timeSpeed * Time.deltaTime;

                // When moving left, a tile whose right edge has passed the left limit gets its
                // left edge set to the right edge of the tile before it. Tile 0 goes after the
                // last tile. For example, tile 1's right edge at -12 with the limit at -10, and
                // tile 0's right edge at 8, put tile 1's left edge at 8.
                if (speed < 0)
                {
                    if (image[i].rightPos.position.x < limitLeft.position.x)
                    {
                        if(i == 0)
                        {
                            image[i].leftPos.position = new Vector3(image[image.Length - 1].rightPos.position.x, image[i].leftPos.position.y, 
                                                                    image[i].leftPos.position.z);
                        }
                        else
                        {
                            image[i].leftPos.position = new Vector3(image[i-1].rightPos.position.x, image[i].leftPos.position.y,
                                                                    image[i].leftPos.position.z);
                        }
                    }
                }

                if (speed > 0)
                {
                    // Moving right, a tile whose left edge is past the right limit is placed right
                    // before the next tile's left edge. The last tile chains to tile 0; a tile not yet
                    // moved this frame is offset by this frame's step.
                    if (image[i].leftPos.position.x > limitRight.position.x)
                    {
                        if (i == image.Length - 1)
                        {
                            // Width is rightPos minus leftPos. For example, last tile left 12,
                            // right 16 and tile 0 left -2 give a new left edge of -2 - 4 = -6.
                            image[i].leftPos.position = new Vector3(image[0].leftPos.position.x - (image[i].rightPos.position.x - image[i].leftPos.position.x), image[i].leftPos.position.y,
                                                                    image[i].leftPos.position.z);
                        }
                        else
                        {
                            // For example, left 12, right 16, the next tile's left -2 and a step
                            // of 0.1 give -2 - 4 + 0.1 = -5.9.
                            image[i].leftPos.position = new Vector3(image[i + 1].leftPos.position.x - (image[i].rightPos.position.x - image[i].leftPos.position.x) + speed * timeSpeed * Time.deltaTime, image[i].leftPos.position.y,
                                                                    image[i].leftPos.position.z);
                        }
                    }
                }

            }
        }
    }

    public Transform leftLimit;
    public Transform rightLimit;
    public PlaneParallax[] planes;

    RunnerLevelController _levelController;

    private void Start()
    {
        // Looked up in Start, so the null check in Update also covers frames before Start has run.
        _levelController = GetComponentInParent<RunnerLevelController>();
    }

    private void Update()
    {
        if(_levelController == null)
        {
            return;
        }

        if(!_levelController.movementStarted)
        {
            return;
        }

        updatePlanes(_levelController.timeSpeed);
    }

    void updatePlanes(float speed)
    {
        // Every plane gets the same limits and timeSpeed; only its own speed differs.
        for (int i = 0; i < planes.Length; i++)
        {
            planes[i].updatePosition(speed, leftLimit, rightLimit);
        }
    }

}
