/*
 * Adds GameObject extension methods that set a single axis or the whole position of the object's
 * transform.
 */
using UnityEngine;

public static class ExtensionMethods
{
    /// <summary>
    /// x, y and z copy localPosition, replace one component and write the copy back, because the
    /// Vector3 read from the transform is a struct copy; e.g. local (1,2,3) with x(5) becomes
    /// (5,2,3).
    /// </summary>
    public static void x(this GameObject obj,float posX){

         Vector3 temp = obj.transform.localPosition;

         temp.x = posX;

         obj.localPosition(temp);

     }

     public static void y(this GameObject obj,float posY){

         Vector3 temp = obj.transform.localPosition;

         temp.y = posY;

         obj.localPosition(temp);
    }

    public static void z(this GameObject obj,float posZ){

         Vector3 temp = obj.transform.localPosition;

         temp.z = posZ;

         obj.localPosition(temp);
    }

    public static void localPosition(this GameObject obj, Vector3 pos)
    {
         obj.transform.localPosition = pos;
    }

    /// <summary>
    /// Sets the world-space position, unlike localPosition, which is relative to the parent.
    /// </summary>
    public static void position(this GameObject obj, Vector3 pos)
    {
         obj.transform.position = pos;
    }

}
