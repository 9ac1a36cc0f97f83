using System;

public sealed class FailureException : ApplicationException {
	/// <summary>
	/// Initializes a new <c>FailureException</c> instance.
	/// </summary>
	public FailureException() : base(AppResources.FailureMessage()) {
	}
}
