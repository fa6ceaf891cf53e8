/*
 * UnityEvent subclass whose Invoke passes one bool to every registered listener.
 */
using UnityEngine;
using UnityEngine.Events;



public class BooleanEvent : UnityEvent<bool>
{

}
