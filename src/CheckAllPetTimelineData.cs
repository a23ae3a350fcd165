/*
 * Only logs a setup reminder as an error when the component starts; no timeline check runs.
 */
using System.Collections;
using UnityEngine;

public class CheckAllPetTimelineData : MonoBehaviour {


    void Start() {
        StartCoroutine(CheckPetAnimations());
    }

    IEnumerator CheckPetAnimations() {
        Debug.LogError("Please mark project as No_LOGIN and download all assets before use");
        return null;
    }

}
