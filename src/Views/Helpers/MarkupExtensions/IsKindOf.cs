/*
 * XAML markup extension that configures a ContaingFlag over TaskElementKinds from two strings, a
 * source property name and a target kind, and hands ProvideValue straight to it.
 */
using System;
using System.Windows.Markup;
using iBardWpfClient.ViewModels.Modals.Actions;
using WpfUtil.MarkupExtensions;

namespace iBardWpfClient.Views.Helpers.MarkupExtensions
{
	public class IsKindOf : MarkupExtension
	{
		private readonly ContaingFlag<TaskElementKinds> _containgFlag = new ContaingFlag<TaskElementKinds>();

		public IsKindOf()
		{

		}

		public IsKindOf(string sourceProperty, string target)
		{
			SourceProperty = sourceProperty;
			Target = target;
		}

		public override object ProvideValue(IServiceProvider serviceProvider)
		{
			return _containgFlag.ProvideValue(serviceProvider);
		}

		public string Target
		{
			// Returns the enum's ToString, so the text read back can differ in case from the text
			// that was set.
			get { return _containgFlag.Collection.ToString(); }
			set
			{
				// Parsing ignores case and accepts comma-separated names combined into one value;
				// a name that is not in TaskElementKinds makes Enum.Parse throw when XAML sets the
				// property.
				var targetKind = (TaskElementKinds)Enum.Parse(typeof(TaskElementKinds), value, true);
				_containgFlag.Collection = targetKind;
			}
		}

		public string SourceProperty
		{
			get { return _containgFlag.PropertyName; }
			set { _containgFlag.PropertyName = value; }
		}
	}
}
