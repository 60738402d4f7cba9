/*
 * Empty Unity behaviour: its Start and Update methods do nothing.
 */
using UnityEngine;

using UnityEngine.UI;
using UnityEngine.EventSystems;

public class _HallInteraction : MonoBehaviour
{
    void Start ()
    {

    }

    void Update ()
    {

    }
}
