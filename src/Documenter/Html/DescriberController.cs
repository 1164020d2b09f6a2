/*
 * Turns database connections into a documentation model and then fills in full descriptions of
 * chosen objects. CreateControllers must run first: it makes one repository controller per
 * connection and sizes the server-name table that BuildModelAsync fills and
 * GetDatabaseRepositoryController later reads. BuildModelAsync fetches every server model at once,
 * builds one root model from the fetches that completed, and records each server's name at its
 * connection's index, or null for a failed fetch. DescribeAsync groups the requested models by
 * server name and fetches their descriptions through the matching controller. It then builds
 * models, dependencies and included sections, in that order, on a background task, releasing
 * controller operations on cancellation or error.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Devart;
using Devart.SytaTor;
using Devart.SytaTor.Documenter;
using Devart.SytaTor.Documenter.SectionToInclude;
using Devart.SytaTor.Repository;
using Devart.Shell;
using Devart.Shell.Common;

namespace Documenter.Html
{
	/// <summary>
	/// Controls the process of describing of databases
	/// </summary>
	internal sealed class DescriberController
	{
		private IIocContainer iocContainer;
		/// <summary>
		/// One controller per connection, at the same index as the progress and the server-name
		/// slot for that connection.
		/// </summary>
		private ObjectRepositoryController[] databaseRepositoryControllers;
		/// <summary>
		/// Parallel to the controllers: the server name for a completed fetch, or null for a failed
		/// or canceled one.
		/// </summary>
		private string[] serversToIncludeNames;
		private DocModelDirector mainBuilder;

		#region nested types

		/// <summary>
		/// One working unit per root model: a copy of the model, the controller used and the
		/// fetched description. Controller and ObjectModel stay null for models that were already
		/// described.
		/// </summary>
		private struct DescribeItem
		{
			public IDocModel Model;
			public ObjectRepositoryController Controller;
			public IDbObjectModel ObjectModel;
		}

		#endregion
		/// <summary>
		/// Raised for failed server fetches and for the last error recorded while describing; with
		/// no handler attached, the error is dropped.
		/// </summary>
		public event EventHandler<EventArgs<Exception>> ErrorOccurred;


		/// <summary>
		/// Initializes a new instance of the <see cref="DescriberController"/> class.
		/// </summary>
		/// <param name="container">The IoC container</param>
		/// <param name="cache">The text cache</param>
		public DescriberController(IIocContainer container, ITextCache cache)
		{
			iocContainer = container;
			// The director is shared by BuildModelAsync, BuildModels and BuildDependencies.
			mainBuilder = container.Resolve<DocModelDirector>(cache);
		}

		private List<IProgress> progresses = new List<IProgress>(3);

		/// <summary>
		/// Disposes all repository controllers which were previously created.
		/// </summary>
		public void DisposeControllers()
		{
			// Requires CreateControllers to have run first, since the array is only created there.
			for (int i = 0; i < databaseRepositoryControllers.Length; i++)
			{
				databaseRepositoryControllers[i].Dispose();
			}
		}

		/// <summary>
		/// Creates a repository controller for each connection.
		/// </summary>
		/// <param name="connections">The database connections</param>
		public void CreateControllers(IDataConnection[] connections)
		{
			databaseRepositoryControllers = new ObjectRepositoryController[connections.Length];
			// All slots start null; BuildModelAsync fills them after the server fetches finish.
			serversToIncludeNames = new string[connections.Length];
			//Create repository controller for each connection
			for (int i = 0; i < connections.Length; i++)
			{
				databaseRepositoryControllers[i] = new ObjectRepositoryController(iocContainer, connections[i].ConnectionSupport);
			}
		}

		/// <summary>
		/// Builds the root model for the servers of all connections.
		/// </summary>
		/// <param name="section">An object with information about included info-blocks</param>
		/// <param name="progress">Objects that represent progress and cancellation status of this operation, one per connection</param>
		public async Task<DocModel> BuildModelAsync(IIncludedSection section, params IProgress[] progress)
		{
			Guard.ArgumentNotNull(progress, "progress");

			// Progress objects are matched to controllers by index, so the counts must be equal.
			if (progress.Length != databaseRepositoryControllers.Length)
				throw new InvalidOperationException();

			var tasks = new Task<IDbObjectModel>[databaseRepositoryControllers.Length];
			DocModel rootModel = null;

			for (int i = 0; i < databaseRepositoryControllers.Length; i++)
			{
				// All fetches start before any is awaited, so they run concurrently.
				tasks[i] = databaseRepositoryControllers[i].GetServerModelAsync(progress[i]);
			}

			// ContinueWhenAll runs even when some fetches faulted or were canceled, so the
			// completed ones can still form a root model.
			await Task.Factory.ContinueWhenAll(tasks, completedTasks =>
			{
				foreach (IProgress unit in progress)
				{
					unit.StartProgress(DocumenterSR.Building);
				}
				List<IDbObjectModel> tasksResults = new List<IDbObjectModel>(completedTasks.Length);
				for (int i = 0; i < completedTasks.Length; i++)
				{
					Task<IDbObjectModel> task = completedTasks[i];
					if (task.Status == TaskStatus.RanToCompletion)
					{
						// Empty string is a placeholder for a completed fetch and is replaced by
						// the server name below; null keeps a failed server from ever being found
						// by GetDatabaseRepositoryController.
						serversToIncludeNames[i] = string.Empty;
						tasksResults.Add(task.Result);
					}
					else
					{
						serversToIncludeNames[i] = null;
					}
				}
				// Only completed results are passed, so the root model has fewer servers than
				// there are connections when any fetch failed.
				rootModel = mainBuilder.Build(tasksResults);
				foreach (IProgress unit in progress)
				{
					unit.CancellationToken.ThrowIfCancellationRequested();
				}
				var serverModels = rootModel.GetMemberValue<IEnumerable<IDocModel>>("Servers");
				//Set IncludedSection to the root model
				rootModel.GetPropertyValue<DocModel>("CoverPage").ApplyObjectsIncluded(section);
				//Set IncludedSection to all the children recursively
				rootModel.GetMemberValue<DocModel>("Servers").ApplyObjectsIncluded(section);
				// Maps each server model back to its connection by skipping null slots, assuming
				// the servers come in the order of tasksResults. Example: with connections 0, 1
				// and 2 where 1 failed, the two models map to 0 and 2.
				int j = 0;
				foreach (IDocModel serverModel in serverModels)
				{
					while (serversToIncludeNames[j] == null) j++;
					progress[j].CancellationToken.ThrowIfCancellationRequested();
					if (serversToIncludeNames[j] != null)
						serversToIncludeNames[j] = serverModel.Name;
					// The connection's Id is stored on the server model as ConnectionName.
					serverModel.AddProperty(new Property("ConnectionName", databaseRepositoryControllers[j].GetConnectionSupport().DataConnection.Id, false));
					serverModel.ApplyObjectsIncluded(section);
					serverModel.ApplyDatabaseObjectsIncluded(section);
					serverModel.Owner.ApplyPropertiesIncluded(serverModel, section);
					// j advances only after the progress is finished, so the next model's search
					// starts at the following slot.
					progress[j++].FinishProgress();
				}
			});
			// A failed fetch is only reported through the event; a canceled one throws, though the
			// root model has already been built by then.
			foreach (Task<IDbObjectModel> task in tasks)
			{
				if (task.IsFaulted && task.Exception != null)
				{
					// Task.Exception wraps the failure, so the message comes from its first inner
					// exception.
					OnBuildingError(new DocumenterException(string.Format(DocumenterSR.ErrorServerDescribe, task.Exception.InnerException.Message), task.Exception));
				}
				else if (task.IsCanceled)
				{
					throw new OperationCanceledException();
				}
			}
			return rootModel;
		}


		/// <summary>
		/// Describes given database objects.
		/// Note that database objects will be grouped by their server name.
		/// </summary>
		/// <param name="rootModels">Database object models to describe</param>
		/// <param name="includedSection">An object with information about included info-blocks</param>
		/// <param name="progress">An object that represents progress and cancellation status of this operation</param>
		public async Task DescribeAsync(IDocModel[] rootModels, IIncludedSection includedSection, IProgress progress)
		{
			Tracer.WriteInfoLine("DescriberController.DescribeAsync started");

			// Keys are server names, which must match names recorded by BuildModelAsync.
			Dictionary<string, IList<IDocModel>> split = new Dictionary<string, IList<IDocModel>>(rootModels.Length);
			foreach (IDocModel docModel in rootModels)
			{
				// An already described model still advances the progress once, then is grouped
				// like the rest.
				if (IsModelDescribed(docModel))
				{
					progress.StartProgress(string.Empty);
					progress.FinishProgress();
				}

				string connectionName = docModel.GetServer().Name;
				if (split.ContainsKey(connectionName))
				{
					split[connectionName].Add(docModel);
				}
				else
				{
					List<IDocModel> item = new List<IDocModel>();
					item.Add(docModel);
					split[connectionName] = item;
				}
			}
			// units has one slot per root model, at the model's index in rootModels, whatever the
			// order the split loop visits them in; ApplyIncluded relies on units[i] matching models[i].
			var units = new DescribeItem[rootModels.Length];
			try
			{
				int j = 0;
				foreach (string serverName in split.Keys)
				{
					ObjectRepositoryController repositoryController;
					// Throws ArgumentException when no connection recorded this server name.
					repositoryController = GetDatabaseRepositoryController(serverName);
					foreach (var model in split[serverName])
					{
						// If the same model appears more than once, the search moves on to the
						// next occurrence whose slot is still empty. Example: for [A, B, A] the
						// first A takes slot 0 and the second takes slot 2.
						j = Array.IndexOf(rootModels, model);
						while (units[j].Model != null) j = Array.IndexOf(rootModels, model, j + 1);
						// Work happens on a copy; ApplyIncluded later copies the result back over
						// the original.
						units[j].Model = new DocModel(model.ObjectType);
						((DocModel)model).CopyTo((DocModel)units[j].Model);
						// Models that were already described get no controller or description, and
						// every later stage skips them.
						if (!IsModelDescribed(model))
						{
							units[j].Controller = repositoryController;
							// Descriptions are awaited one at a time, in group order.
							var description = await repositoryController.DescribeObjectAsync(model.Name, DbObjectType.FromString(model.ObjectType), progress);
							units[j].ObjectModel = description;
						}
						progress.CancellationToken.ThrowIfCancellationRequested();
					}
				}
			}
			catch (OperationCanceledException)
			{
				// Releases the operations of the controllers assigned so far.
				RollbackConnections(units);
				throw;
			}
			if (split.Count == 0)
			{
				units = new DescribeItem[] { };
			}
			DocumenterException exceptionThrown = null;
			// exceptionThrown is captured by the lambda, so errors set through ref inside it are
			// visible after the await.
			await Task.Factory.StartNew(() =>
			{
				BuildModels(units, progress, ref exceptionThrown);
				// Any recorded error skips the later stages and releases controller operations
				// instead.
				if (exceptionThrown == null)
				{
					BuildDependencies(units, progress, ref exceptionThrown);
				}
				if (exceptionThrown == null)
				{
					ApplyIncluded(units, rootModels, includedSection, progress);
				}
				else
				{
					RollbackConnections(units);
				}
			});
			if (exceptionThrown != null)
			{
				OnBuildingError(exceptionThrown);
			}
			// Surfaces a cancellation that happened during the last stage, which does not throw on
			// its own.
			progress.CancellationToken.ThrowIfCancellationRequested();
		}

		/// <summary>
		/// Builds each pending unit's model from its fetched description. A failure in one unit is
		/// recorded and the loop continues, so the last failure wins; cancellation releases
		/// operations and rethrows.
		/// </summary>
		private void BuildModels(DescribeItem[] units, IProgress progress, ref DocumenterException descriptionException)
		{
			if (progress != null)
			{
				progress.StartProgress(DocumenterSR.Building);
			}
			try
			{
				for (int i = 0; i < units.Length; i++)
				{
					try
					{
						progress.CancellationToken.ThrowIfCancellationRequested();
						if (IsModelDescribed(units[i].Model))
							continue;
						// Decryption runs before building so the builder works on the decrypted
						// description.
						DecryptIfNeeded(units[i].Controller.GetConnectionSupport(), units[i].ObjectModel);
						var model = (DocModel)units[i].Model;

						// Owner is saved because copying the built model overwrites it; it is
						// restored right after.
						var owner = model.Owner;
						((DocModel)mainBuilder.Build(units[i].ObjectModel, model.Owner, new BuilderContext(iocContainer, units[i].Controller.GetConnectionSupport()))).CopyTo(model);
						model.GetProperty("Owner").Value = owner;
					}
					catch (OperationCanceledException)
					{
						RollbackConnections(units);
						throw;
					}
					catch (Exception e)
					{
						descriptionException = new DocumenterException(string.Format(CultureInfo.CurrentCulture, DocumenterSR.ErrorDescribeDatabaseModel, units[i].Model.Name), e, units[i].Model.Name);
						progress.SetMessage(descriptionException);

					}
				}
			}
			finally
			{
				if (progress != null)
					progress.FinishProgress();
			}
		}
		
		/// <summary>
		/// First pass: runs a dependency builder for each pending unit, marks it Described and
		/// groups it by object type. Second pass: each type's builder links its models against the
		/// whole grouping.
		/// </summary>
		private void BuildDependencies(DescribeItem[] units, IProgress progress, ref DocumenterException descriptionException)
		{
			if (progress != null)
			{
				progress.StartProgress(DocumenterSR.Building);
			}
			try
			{
				Dictionary<DbObjectType, IEnumerable<IDocModel>> modelsByType = new Dictionary<DbObjectType, IEnumerable<IDocModel>>(units.Length);

				for (int i = 0; i < units.Length; i++)
				{
					progress.CancellationToken.ThrowIfCancellationRequested();

					if (IsModelDescribed(units[i].Model))
					{
						continue;
					}

					var builder = iocContainer.Resolve<IDependenciesBuilder>();
					try
					{
						builder.Build(units[i].ObjectModel, units[i].Model, units[i].Model.Name, units[i].Controller.GetConnectionSupport());
						// This marker makes IsModelDescribed true, so ApplyIncluded copies the
						// result back and later calls skip the model.
						units[i].Model.AddProperty(new Property("Described", true, false));

						if (!modelsByType.Keys.Contains(units[i].ObjectModel.Type))
						{
							modelsByType[units[i].ObjectModel.Type] = new List<DocModel>();
						}
						((List<DocModel>)modelsByType[units[i].ObjectModel.Type]).Add((DocModel)units[i].Model);
					}
					catch (DocumenterException ex)
					{
						descriptionException = new DocumenterException(string.Format(CultureInfo.CurrentCulture, DocumenterSR.ErrorDescribeDependecies, units[i].Model.Name),
							ex, units[i].Model.Name);
						progress.SetMessage(descriptionException);
					}
				}
				// The second pass runs after grouping is complete, so every model sees all models
				// described in this call.
				foreach (var type in modelsByType.Keys)
				{
					var dependenciesBuilder = mainBuilder.GetBuilder(type);
					foreach (DocModel model in modelsByType[type])
					{
						dependenciesBuilder.BuildDependencies(model, modelsByType);
					}
				}
			}
			catch (OperationCanceledException)
			{
				RollbackConnections(units);
				throw;
			}
			finally
			{
				if (progress != null)
					progress.FinishProgress();
			}
		}

		/// <summary>
		/// Units without a controller, meaning already-described ones, release nothing.
		/// </summary>
		private void RollbackConnections(DescribeItem[] units)
		{
			for (int k = 0; k < units.Length; k++)
			{
				if (units[k].Controller != null)
					units[k].Controller.ReleaseOperation();
			}
		}


		/// <summary>
		/// Relies on units[i] belonging to models[i], which DescribeAsync guarantees through index
		/// placement.
		/// </summary>
		private void ApplyIncluded(DescribeItem[] units, IDocModel[] models, IIncludedSection includedSection, IProgress progress)
		{
			if (progress != null)
			{
				progress.StartProgress(DocumenterSR.Processing);
			}
			try
			{
				for (int i = 0; i < units.Length; i++)
				{
					progress.CancellationToken.ThrowIfCancellationRequested();

					if (IsModelDescribed(units[i].Model))
					{
						DocModel model = (DocModel)models[i];
						// The caller's Included flag is kept, since the copy would overwrite it.
						bool included = model.Included;
						((DocModel)units[i].Model).CopyTo(model);
						model.Included = included;
					}
					models[i].ApplyObjectsIncluded(includedSection);
					models[i].GetServer().Owner.ApplyPropertiesIncluded(models[i], includedSection);
				}
			}
			finally
			{
				if (progress != null)
					progress.FinishProgress();
			}
		}



		private void DecryptIfNeeded(IDataConnectionSupport connectionSupport, IDbObjectModel infoModel)
		{
			// Decryption is optional: when no decryptor is registered, the description is used as
			// fetched.
			if (!iocContainer.IsRegistered<ISourceDecryptor>())
				return;

			ISourceDecryptor decryptor = iocContainer.Resolve<ISourceDecryptor>();
			decryptor.Decrypt(connectionSupport, infoModel);
		}

		private ObjectRepositoryController GetDatabaseRepositoryController(string serverName)
		{
			for (int i = 0; i < serversToIncludeNames.Length; i++)
			{
				// Ordinal comparison; null slots from failed fetches never match a server name.
				if (string.Equals(serversToIncludeNames[i], serverName, StringComparison.Ordinal))
				{
					return databaseRepositoryControllers[i];
				}
			}
			throw new ArgumentException("Cannot find repository controller for " + serverName);
		}

		private bool IsModelDescribed(IDocModel model)
		{
			// Only the presence of the property matters, not its value.
			return model.GetProperty("Described") != null;
		}

		private void OnBuildingError(Exception e)
		{
			if (ErrorOccurred != null)
				ErrorOccurred(this, new EventArgs<Exception>(e));
		}
	}
}
