/*
 * Serializable map from transform kind to the vector used for it.
 */
using System;
using UnityEngine;

[Serializable]
public class PetEventAniTransformDictionary : SerializableDictionary<PetEventAnimationTransform, Vector3>
{
}
