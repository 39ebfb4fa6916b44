using System;
using UnityEngine;

/// <summary>
/// Base of the components whose public methods a button calls with parameters set on the
/// component, e.g. an activity page's purchase button.
/// </summary>
public class GenericCallback : MonoBehaviour
{
    [Serializable]
    public class Parameter
    {
        public string name;
        public string value;
    }

    public Parameter[] parameters;
}
