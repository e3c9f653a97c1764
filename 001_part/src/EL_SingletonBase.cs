/*
 * Empty MonoBehaviour base class with no members of its own.
 */
using UnityEngine;

public abstract class EL_SingletonBase : MonoBehaviour
{	
}
