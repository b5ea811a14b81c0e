/*
 * Empty subclass of UserBase that adds no members.
 */
using UnityEngine;

public class UserPc:UserBase
{
}
