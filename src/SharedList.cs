/*
 * Holds an inspector-set array of shaders on one component.
 */
using UnityEngine;

public class SharedList : MonoBehaviour
{
	public Shader[] SharedShakders;
}
