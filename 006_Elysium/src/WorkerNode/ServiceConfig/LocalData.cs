/*
 * Models a LocalData element as a tree of keyed Item nodes read directly from XML. Items of type
 * "map" hold nested Items; all other items have no children. Lookups by key return the first item
 * with an equal key, or null.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Elysium.WorkerNode.ServiceConfig
{
	public class LocalData
	{
		public IEnumerable<Item> Items { get; }
		public LocalData(IEnumerable<Item> items)
		{
			this.Items = items;
		}

		public Item FindByKey(string key)
		{
			return Items.FirstOrDefault(i => i.Key == key);
		}

		public static LocalData Load(XmlNode xmlNode)
		{
			return new LocalData(xmlNode.SelectNodes("./Item").Cast<XmlNode>().Select(node => new Item(node)));
		}

		public class Item
		{
			readonly XmlNode xmlNode;
			readonly IEnumerable<Item> childItems;

			public Item(XmlNode xmlNode)
			{
				this.xmlNode = xmlNode;
				// xmlNode must be assigned before this check because Type reads it.
				if (Type == "map")
				{
					childItems = xmlNode.SelectNodes("./Item").Cast<XmlNode>().Select(node => new Item(node));
				}
				else
				{
					childItems = new List<Item>();
				}
			}

			public IEnumerable<Item> ChildItems => childItems;
			public Item FindChildItemByKey(string key)
			{
				return childItems.FirstOrDefault(i => i.Key == key);
			}

			/// <summary>
			/// Key and Value throw when their attribute is missing; Type is optional and null when
			/// absent.
			/// </summary>
			public string Key => xmlNode.Attributes["key"].Value;
			public string Type => xmlNode.Attributes["type"]?.Value?.ToString();
			public string Value => xmlNode.Attributes["value"].Value;

		}
	}
}
