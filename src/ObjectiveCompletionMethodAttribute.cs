/*
 * Attribute that tags a method with an objective id.
 */
using System;

public class ObjectiveCompletionMethodAttribute : Attribute {
	public readonly string id;

	public ObjectiveCompletionMethodAttribute(string id) {
		this.id = id;
	}
}
