/*
 * Base for class-based enumerations whose instances are public static fields on the subclass, each
 * with an integer Id and a string Name. GetAll finds them by reflection, FromName searches them by
 * name, and equality and ordering use Id.
 */
using System.Reflection;

namespace DorvoTia.Scanning.Models
{
	public abstract class Enumeration : IComparable
	{
		protected Enumeration(int id, string name) => (Id, Name) = (id, name);

		public string Name { get; private set; }

		public int Id { get; private set; }

		public override string ToString() => Name;

		/// <summary>
		/// Cast&lt;T&gt; throws if the subclass declares a public static field of another type.
		/// </summary>
		public static IEnumerable<T> GetAll<T>() where T : Enumeration =>
			typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly)
				.Select(f => f.GetValue(null))
				.Cast<T>();

		public override bool Equals(object obj)
		{
			if (obj is not Enumeration otherValue)
			{
				return false;
			}

			// The same Id in different subclasses, such as ScanType.PassIn and ScanMode.PassIn, is
			// not equal.
			var typeMatches = GetType().Equals(obj.GetType());
			var valueMatches = Id.Equals(otherValue.Id);

			return typeMatches && valueMatches;
		}

		public int CompareTo(object other) => Id.CompareTo(((Enumeration)other).Id);

		public static T FromName<T>(string displayName) where T : Enumeration => Parse<T, string>(displayName, "Name", item => item.Name == displayName);

		private static T Parse<T, K>(K value, string description, Func<T, bool> predicate) where T : Enumeration
		{
			var matchedItem = GetAll<T>().FirstOrDefault(predicate);

			if (matchedItem == null)
			{
				var message = string.Format("'{0}' is not a valid {1} in {2}", value, description, typeof(T));
				throw new ApplicationException(message);
			}

			return matchedItem;
		}
	}
}
