/*
 * Moves this object along local z by posThrow while the parent HandEquipment is being thrown, and
 * back once the throw ends. _isRePosThrow makes each shift happen once per throw.
 */
using UnityEngine;
using LorriFen.Galdano;

public class LightPos : MonoBehaviour
{        
    public float posThrow;

    private HandEquipment _handEquip;
    
    private bool _isRePosThrow;

    private void Start()
    {
        _handEquip = GetComponentInParent<HandEquipment>();
    }

    private void Update()
    {
        if (_isRePosThrow == false)
        {
            if (_handEquip.isThrow)
            {
                _isRePosThrow = true;
                // For example, with posThrow 5 the local z goes from 0 to 5 during the throw and
                // returns to 0 afterwards.
                transform.localPosition += new Vector3(0, 0, posThrow);
            }
        }
        else
        {
            if (_handEquip.isThrow == false)
            {
                _isRePosThrow = false;
                transform.localPosition += new Vector3(0, 0, -posThrow);
            }
        }   
    }
}
