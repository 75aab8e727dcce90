/*
 * Declares a joystick type that adds nothing to VariableJoystick's behaviour.
 */
using UnityEngine;

public class JoystickThrowBall : VariableJoystick
{
}
