/*
 * Component holding a MeshFilter and MeshRenderer reference, set from the Inspector or code.
 */
using UnityEngine;

public class BaseObjectProxy : MonoBehaviour
{
    public MeshFilter MeshFilter;
    public MeshRenderer MeshRenderer;
}
