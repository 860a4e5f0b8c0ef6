/*
 * Field attribute that can be applied several times to one field and is inherited. It stores a
 * function name, a display name and argument values for a property drawer to read.
 */
namespace LansaNo.Develop{
	using UnityEngine;
	using System;
 
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true, Inherited = true)]
	public sealed class ButtonAttribute:PropertyAttribute {
		public string Function {
			get;
			private set;
		}

		public string Name {
			get;
			private set;
		}

		public object[] Parameters {
			get;
			private set;
		}
		public ButtonAttribute(string function, string name, params object[] parameters) {
			Function = function;
			Name = name;
			Parameters = parameters;
		}
	}
}
