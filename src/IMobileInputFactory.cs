/*
 * Contract for registering an action to run when the back button is pressed.
 */
using System;
using UnityEngine;

public interface IMobileInputFactory
{
    void OnBackButtonPressed(Action action);
}
