/*
 * Sends the read and filing state of new items to the server in one SetNewItems call; the
 * constructors differ only in how the list is built.
 */
using LibData.classes.dao;
using LibData.classes.Providers;
using RimHttpClient.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LibData.Service
{
	public class SetNewItemTask : ATask
	{
		public List<GetNewItemsModel> NewItems { get; private set; }

		/// <summary>
		/// Requires the keys id, typ, doktyp, ablage and gelesen; a missing key or unconvertible
		/// value throws here, before Process runs, and the read flag is sent as the string "1" or
		/// "0".
		/// </summary>
		public SetNewItemTask(Dictionary<string, string> parameter, IDependencyContainer dependencies, RichTask task) : base(dependencies, task)
		{
			NewItems = new List<GetNewItemsModel>
			{
				new GetNewItemsModel
				{
					Id = Convert.ToInt32(parameter["id"]),
					Typ = parameter["typ"],
					Doktyp = parameter["doktyp"],
					Ablage = Convert.ToBoolean(parameter["ablage"]),
					Gelesen = Convert.ToBoolean(parameter["gelesen"]) ? "1" : "0",
				}
			};
		}
		public SetNewItemTask(List<GetNewItemsModel> newItems, IDependencyContainer dependencies, RichTask task) : base(dependencies, task)
		{
			NewItems = newItems;
		}
		/// <summary>
		/// Builds the task without a RichTask, using the other base constructor.
		/// </summary>
		public SetNewItemTask(List<GetNewItemsModel> newItems, IDependencyContainer dependencies) : base(dependencies)
		{
			NewItems = newItems;
		}
		public async override Task Process()
		{
			await RimClient.SetNewItems(NewItems);
		}
	}
}
