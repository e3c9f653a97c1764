/*
 * Empty subclass of UnityEngine.Object that adds no members of its own.
 */
using UnityEngine;

public class EL_UnityObject : Object
{
}
