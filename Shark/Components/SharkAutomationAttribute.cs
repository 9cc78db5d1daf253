/*
 * Repeatable assembly attribute whose constructor passes the given type to Automations.Register
 * whenever reflection instantiates the attribute.
 */
using System;
using System.Reflection;
using Shark.Common;
using Shark.Components;

namespace Shark.Components
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public class SharkAutomationAttribute : SharkComponentAttribute
    {
        public SharkAutomationAttribute(Type automationType) { Automations.Register(automationType); }
    }
}
