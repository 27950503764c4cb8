/*
 * Holds car and joystick axes plus the pressed state of five buttons, and reduces the joystick
 * axis to one of four directions for air control.
 */
using UnityEngine;

namespace ELNONEX.Joystick
{
    public class JoystickManager
    {
        public const int BUTTON_GAS = 0;
        public const int BUTTON_REVERSE = 1;
        public const int BUTTON_BOOST = 2;
        public const int BUTTON_JUMP = 3;
        public const int BUTTON_BRAKE = 4;
        public const int BUTTON_NUM = 5;

        #region Field
        Vector2 m_carAxis = new Vector2();
        Vector2 m_joystickAxis = new Vector2();  
        /// <summary>
        /// Indexed by the BUTTON_ constants, with BUTTON_NUM entries.
        /// </summary>
        public bool[] ButtonPressedList = new bool[BUTTON_NUM];
        #endregion

        #region Getter/Setter
        public Vector2 CarAxis
        {
            set { m_carAxis = value; }
            get { return m_carAxis; }
        }

        public Vector2 JoystickAxis
        {
            set { m_joystickAxis = value; }
            get { return m_joystickAxis; }
        }

        public Vector2 AirAxis
        {
            get { return GetAirAxis(m_joystickAxis); }
        }
        #endregion

        #region Method
        /// <summary>
        /// The angle from up runs from 0 to 180 and is made negative when x is below zero;
        /// Mathf.Sign(0) is 1. For example, (-1,0) gives -90, so left; (0,-1) gives 180, so down;
        /// (1,1) gives exactly 45, so up.
        /// </summary>
        private Vector2 GetAirAxis(Vector2 curAxis)
        {
            if (curAxis == Vector2.zero)
                return Vector2.zero;

            float angle = Vector2.Angle(Vector2.up, curAxis);
            angle *= Mathf.Sign(curAxis.x);

            if (angle > -45.0f && angle <= 45.0f)
                return Vector2.up;
            else if (angle > 45.0f && angle <= 135.0f)
                return Vector2.right;
            else if (angle > 135.0f || angle <= -135.0f)
                return Vector2.down;
            else
                return Vector2.left;
        }

        public void SetPressedButtons(bool[] pressedButtons)
        {
            // Clone copies the array, so later changes to the caller's array do not reach
            // ButtonPressedList.
            ButtonPressedList = (bool[])pressedButtons.Clone();
        }
        #endregion
    }
}
