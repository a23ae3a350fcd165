/*
 * A notice that uses only the shared timed fade-out.
 */
using UnityEngine;

public class NoticeMission : NoticeBasic {
}
