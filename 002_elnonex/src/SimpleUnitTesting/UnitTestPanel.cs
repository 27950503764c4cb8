using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace SimpleUnitTesting
{
    /// <summary>
    /// Debug panel: on Start it builds one control for each marked method of every BaseUnitTesting
    /// component under it, as a child of that component's object named after the method, with a
    /// "Label" text holding the method name. Tests added after Start are not listed.
    /// </summary>
    public class UnitTestPanel : MonoBehaviour
    {
        void Start()
        {
            BaseUnitTesting[] tests = GetComponentsInChildren<BaseUnitTesting>(true);
            for (int i = 0; i < tests.Length; i++)
            {
                MethodInfo[] methods = tests[i].GetTestMethods();
                for (int j = 0; j < methods.Length; j++)
                {
                    CreateTestControl(tests[i], methods[j]);
                }
            }
        }

        void CreateTestControl(BaseUnitTesting test, MethodInfo method)
        {
            GameObject control = new GameObject(method.Name);
            control.transform.SetParent(test.transform, false);

            GameObject label = new GameObject("Label");
            label.transform.SetParent(control.transform, false);
            label.AddComponent<Text>().text = method.Name;

            TestAttribute attribute = method.GetCustomAttribute<TestAttribute>(true);
            if (attribute is TestButtonAttribute)
            {
                control.AddComponent<Button>().onClick.AddListener(() => test.RunTest(method, null));
            }
            else if (attribute is TestInputFieldAttribute)
            {
                control.AddComponent<InputField>().onEndEdit.AddListener(value => test.RunTest(method, value));
            }
            else if (attribute is TestToggleAttribute)
            {
                Toggle toggle = control.AddComponent<Toggle>();
                // The starting state is set before the listener, so it does not call the method.
                toggle.isOn = ((TestToggleAttribute)attribute).DefaultValue;
                toggle.onValueChanged.AddListener(value => test.RunTest(method, value));
            }
            else if (attribute is TestDropdownAttribute)
            {
                string[] options = ((TestDropdownAttribute)attribute).Options;
                Dropdown dropdown = control.AddComponent<Dropdown>();
                dropdown.AddOptions(new List<string>(options));
                dropdown.onValueChanged.AddListener(index => test.RunTest(method, new Dropdown.OptionData(options[index])));
            }
            else if (attribute is TestSliderAttribute)
            {
                TestSliderAttribute range = (TestSliderAttribute)attribute;
                Slider slider = control.AddComponent<Slider>();
                slider.value = range.DefaultValue;
                // The range and rounding of the mark are applied to every value passed on.
                slider.onValueChanged.AddListener(value =>
                    test.RunTest(method, Mathf.Clamp(range.WholeNumbers ? Mathf.Round(value) : value, range.MinValue, range.MaxValue)));
            }
        }
    }
}
