/*
 * Scrolls groups of transforms horizontally at per-plane speeds, scaled by the parent
 * RunnerLevelController's timeSpeed. Each element is shifted forward by returnDistance once it
 * passes returnPosition. Update does nothing until that controller is found and reports
 * movementStarted.
 */
using System;
using UnityEngine;
using LorriFen.Galdano;

public class LoopParallax : MonoBehaviour
{
    [Serializable]
    public class ParallaxPlane
    {
        public string planeName;
        public Transform[] elements;
        public float speed;

        public float returnPosition;
        public float returnDistance;
        

        public void updatePosition(float timeSpeed)
        {
            for (int i = 0; i < elements.Length; i++)
            {
                elements[i].localPosition += Vector3.right * speed * timeSpeed * Time.deltaTime;

                // Only a crossing below returnPosition wraps, and a negative speed moves elements
                // that way. For example, with returnPosition -20 and returnDistance 40, an element
                // at x -20.1 moves to 19.9.
                if(elements[i].localPosition.x < returnPosition)
                {
                    elements[i].localPosition += Vector3.right * returnDistance;
                }
            }
        }
    }

    [SerializeField]
    ParallaxPlane[] _planes;

    RunnerLevelController _levelController;

    private void Awake()
    {
        _levelController = GetComponentInParent<RunnerLevelController>();
    }

    void Update()
    {
        if (_levelController == null)
        {
            return;
        }

        if (!_levelController.movementStarted)
        {
            return;
        }

        updatePlanes(_levelController.timeSpeed);
    }

    public void updatePlanes(float speed)
    {
        for (int i = 0; i < _planes.Length; i++)
        {
            _planes[i].updatePosition(speed);
        }
    }

    public ParallaxPlane[] planes
    {
        get
        {
            return _planes;
        }
    }
}
