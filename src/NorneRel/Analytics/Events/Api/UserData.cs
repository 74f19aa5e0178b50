/*
 * Gives user attributes their own type as a string-keyed dictionary of objects.
 */
using System.Collections.Generic;

namespace NorneRel.Analytics.Events.Api
{
	/// <summary>
	/// Adds no members, so entries are handled with ordinary dictionary calls.
	/// </summary>
	public class UserData : Dictionary<string, object>
	{}
}
