using System;
using LitJson;
using UnityEngine;
using TORVATRA.Unity.Json;

namespace TORVATRA.Unity
{
	/// <summary>
	/// Touch event processing class.
	/// </summary>
[System.Obsolete]
	public class TouchScript : MonoBehaviour {
		/// <summary>
		/// Flick judgment time.
		/// </summary>
		private float flickTime = 0.3f;
		/// <summary>
		/// Menu position
		/// </summary>
		private FlickPosition flickPosition = FlickPosition.Left;
		/// <summary>
		/// Animator gameobject.
		/// </summary>
		[SerializeField] Animator animator;
		/// <summary>
		/// Touch start point.
		/// </summary>
		private Vector3 touchStartPoint;
		/// <summary>
		/// Touch end point.
		/// </summary>
		private Vector3 touchEndPoint;
		/// <summary>
		/// Flick OK
		/// </summary>
		private bool isFlick = false;
		/// <summary>
		/// Menu state.
		/// </summary>
		private bool isShowMenu = false;
		/// <summary>
		/// Update this instance.
		/// </summary>
		void Update () {
			
			// Flicks are tracked only while no "MenuButton" object is found, so the button and the
			// flick gesture exclude each other.
			if(Input.GetKeyDown	(KeyCode.Mouse0))
			{
				if(isFlickEnable() == false)
					return;
				
				this.touchStartPoint = new Vector3(Input.mousePosition.x,Input.mousePosition.y,Input.mousePosition.z );
				// A flick may start only within the edge strip on the side set by flickPosition,
				// or anywhere while the menu is open.
				if(isFlickField() || isShowMenu)
				{
					isFlick = true;
					// isFlick clears after flickTime (0.3 s). A release after that is not treated
					// as a flick.
					CancelInvoke("FlickOff");
					Invoke("FlickOff", flickTime);
				}
			}
			
			if(Input.GetKeyUp(KeyCode.Mouse0) && isFlick == true)
			{
				if(animator == null){
					GameObject cont = GameObject.Find ("Container");
					animator = cont.GetComponent<Animator>();
				}
				this.touchEndPoint = new Vector3(Input.mousePosition.x,Input.mousePosition.y,Input.mousePosition.z );
				float flickLength = this.touchEndPoint.x - this.touchStartPoint.x;
				// Only mostly horizontal moves count. Example: dx 100, dy 30 counts; dx 20, dy 30
				// does not.
				if( Mathf.Abs(this.touchEndPoint.y - this.touchStartPoint.y) < Mathf.Abs(flickLength ))
				{
					// With Left, a rightward flick opens the menu and a leftward one closes it;
					// Right reverses this. A zero dx changes nothing.
					if(flickPosition == FlickPosition.Left)
					{
						if(flickLength > 0f)
						{
							isShowMenu = true;
							animator.SetBool("isCenter", true);
						}
						if(flickLength < 0f)
						{
							isShowMenu = false;
							animator.SetBool("isCenter", false);
						}
					}
					else if(flickPosition == FlickPosition.Right)
					{
						if(flickLength > 0f)
						{
							isShowMenu = false;
							animator.SetBool("isCenter", false);
						}
						if(flickLength < 0f)
						{
							isShowMenu = true;
							animator.SetBool("isCenter", true);
						}
					}
				}
			}
			
		}
		/// <summary>
		/// Flicks the off.
		/// </summary>
		void FlickOff()
		{
			isFlick = false;
		}
		/// <summary>
		/// Determines if the flick field.
		/// </summary>
		/// <returns><c>true</c> if is flick field; otherwise, <c>false</c>.</returns>
		bool isFlickField(){
			// The strip width is in screen pixels. Input.mousePosition x grows from the left edge,
			// which is why Right compares against Screen.width.
			float fieldRange = 40f;//px
			if(flickPosition == FlickPosition.Left)
			{
				if(touchStartPoint.x <= fieldRange)
					return true;
			}
			else
			{
				if(touchStartPoint.x >= Screen.width - fieldRange)
					return true;
			}
			return false;
		}
		/// <summary>
		/// Determines if flicking is enabled.
		/// </summary>
		/// <returns><c>true</c> if no menu button exists; otherwise, <c>false</c>.</returns>
		bool isFlickEnable()
		{
			if (GameObject.Find ("MenuButton") == null )
				return true;
			return false;
		}
		/// <summary>
		/// Sets the position of the flick.
		/// </summary>
		/// <param name="pos">Position.</param>
		public void setFlickPosition(FlickPosition pos)
		{
			flickPosition = pos;
		}
	}
}
