/*
 * Routes the hardware back key (escape) to whichever Interface sits on top of a shared static
 * stack, calling its Back method. The bottom entry is the UIController instance: ClearStack
 * restores that single entry, and Update does so by itself whenever the UI state is Free. Back is
 * blocked while the UI is animating, fading or showing the veil image.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class BackStackAndroid : MonoBehaviour
{
	public static BackStackAndroid Instance;

	public static List<Interface> stack = new List<Interface>();
	public List<Action> backStack = new List<Action>();

	public bool shouldGoBack = true;
	public bool shouldQuit = true;

	/// <summary>
	/// Going back needs more than one entry. Quitting (CanQuit) needs exactly one, so at the root
	/// the UIController itself receives Back.
	/// </summary>
	bool CanGoBack { get {return stack.Count > 1 && shouldGoBack && UIController.uiState != UIState.Animation && UIController.uiState != UIState.AnimationStatic && UIController.uiState != UIState.Fade && !Veil.instance.veilImage.enabled;} }
	bool CanQuit { get {return stack.Count == 1 && shouldQuit && UIController.uiState != UIState.Animation && UIController.uiState != UIState.AnimationStatic && UIController.uiState != UIState.Fade && !Veil.instance.veilImage.enabled;} }
	void Awake()
	{
		Instance = this;
	}


	void Start ()
	{
		ClearStack ();
	}
		
	void Update ()
	{
		if (UIController.uiState == UIState.Free && stack.Count != 1)
		{
			ClearStack ();
		}

		// Quitting is turned off whenever more than one action has been registered through Stack.
		shouldQuit = backStack.Count > 1 ? false : true;

		if (Input.GetKeyUp ("escape")) 
		{
			PopLast ();
		}
	}

	public void Stack (Action action)
	{
		backStack.Add (action);
	}

	public void PopLast ()
	{
		if (CanGoBack || CanQuit) 
		{
			stack [stack.Count - 1].Back ();
		}
	}

	public void RemoveAt (int index)
	{
		if (CanGoBack && index < stack.Count)
		{
			stack.RemoveAt (index);
		}
	}

	public void ClearStack ()
	{
		stack.Clear ();
		stack.Add (UIController.instance);
	}

	public void PushOpenQuitPopUp()
	{
		stack.Add (UIController.instance);
	}

	public void OpenQuitPopUp()
	{
		MelvovexAudio.WEvent("popup");
		PopupPool.Instance.ReusePopup<QuitPopUp>();
	}
}
