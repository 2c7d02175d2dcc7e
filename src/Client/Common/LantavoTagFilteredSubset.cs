using De.Lantavo.Common;
using De.Lantavo.Common.Model;
using System;
using System.Collections.ObjectModel;
using System.Linq.Expressions;

namespace De.Lantavo.Client.Common
	{
	/// <summary>
	/// ViewModel for presentation of LantavoTags with item filtering
	/// </summary>
	/// <typeparam name="T">Type of Collections to hold</typeparam>
	public class LantavoTagFilteredSubset<T> : LantavoTag
		{
		private ObservableCollection<T> _positiveFilteredSubsets;
		private ObservableCollection<T> _negativeFilteredSubsets;

		/// <summary>
		/// Collection of preset subsets which are filtered by a Medium or PrintMode tag
		/// </summary>
		public ObservableCollection<T> PositiveFilteredSubsets
			{
			get { return _positiveFilteredSubsets; }
			}

		/// <summary>
		/// Collection of preset subsets which are excluded by a Medium or PrintMode tag
		/// </summary>
		public ObservableCollection<T> NegativeFilteredSubsets
			{
			get { return _negativeFilteredSubsets; }
			}

		/// <summary>
		/// Initializes a new instance of the <see cref="LantavoTagFilteredSubset{T}"/> class.
		/// </summary>
		/// <param name="tag">The tag.</param>
		public LantavoTagFilteredSubset(LantavoTag tag)
			{
			if (tag == null)
				{
				// The parameter name is taken from the expression so it stays correct if the
				// parameter is renamed.
				throw new ArgumentNullException(LantavoNewToolsPortable.GetMemberName(() => tag));
				}
			// Only these four tag fields are copied; the new instance does not keep a reference to
			// the source tag.
			DisplayName = tag.DisplayName;
			IsVisible = tag.IsVisible;
			TagType = tag.TagType;
			Id = tag.Id;
			// Both collections are created here and the properties have no setters, so bindings
			// always see the same instances.
			_positiveFilteredSubsets = new ObservableCollection<T>();
			_negativeFilteredSubsets = new ObservableCollection<T>();
			}

		/// <summary>
		/// The <see cref="PositiveFilteredSubsets" /> property's name.
		/// </summary>
		public static readonly string PositiveFilteredSubsetsPropertyName = LantavoNewToolsPortable.GetMemberName<LantavoTagFilteredSubset<T>, ObservableCollection<T>>(x => x.PositiveFilteredSubsets);

		/// <summary>
		/// The <see cref="NegativeFilteredSubsets" /> property's name.
		/// </summary>
		public static readonly string NegativeFilteredSubsetsPropertyName = LantavoNewToolsPortable.GetMemberName<LantavoTagFilteredSubset<T>, ObservableCollection<T>>(x => x.NegativeFilteredSubsets);

		}
	}
