/*
 * A base view model either acts as its own model or wraps a separate model, which can be a group
 * of sub-models keyed by table name. View properties are mapped to model fields by reflection on
 * InputAttribute, and names of edited properties are recorded so that HasChanged can gate saving.
 * Delete and InsertOrUpdate run their database work inside transactions that commit only when
 * every step finishes, and roll back otherwise. They also maintain a Log table of pending changes
 * for each record and a per-type view model cache held by MainController. The generic subclass
 * fixes the model type and enables logging unless that type carries DisableLogAttribute.
 */
using zenteNix.Controllers;
using zenteNix.Helpers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using solbeRel;

namespace zenteNix.ViewModels
{
	/// <summary>
	/// Derives from BaseModel so that, when no model type is set, the view model itself serves as
	/// the model that fields are read from and written to.
	/// </summary>
	public class BaseViewModel : Models.BaseModel
	{
		public const string TitlePropertyName = "Title";

		/// <summary>
		/// Null means the view model is its own model; the generic subclass constructor sets it to
		/// the model type.
		/// </summary>
		protected Type _ModelType;

		private bool _GenerateLog;

		[SQLite.Net.Attributes.Ignore]
		[JsonIgnore]
		public Models.BaseModel BaseModel
		{
			// The getter returns this whenever _ModelType is null, ignoring _Model, so an assigned
			// model is only visible once a model type is set.
			get
			{
				if (_ModelType == null)
				{
					return this;
				}
				else return _Model;
			}
			set
			{
				_Model = value;
			}
		}

		private string _Title;

		protected bool _IsEditable;

		/// <summary>
		/// Names of properties edited since EndInit or RejectChanges. Each name appears at most
		/// once, and HasChanged is true whenever the list is non-empty.
		/// </summary>
		protected ObservableCollection<string> _PropertiesChanged;

		private Models.BaseModel _Model;

		private bool _IsOrientationPortrait;

		private bool _IsSelected;

		private int _ColSpanMaster = 2;
		private int _ColSpanDetail = 3;
		private int _ColDetail = 2;
		protected bool _IsDeletable = true;


		public BaseViewModel()
		{
			_PropertiesChanged = new ObservableCollection<string>();
		}

		public Type ModelType { get { return _ModelType; } }

		/// <summary>
		/// Null when the wrapped model is not a BaseModelGroup, including when the view model is
		/// its own model. Most methods below branch on this to handle either several sub-models or
		/// a single one.
		/// </summary>
		public ModelGroups.BaseModelGroup ModelGroup { get { return _Model as ModelGroups.BaseModelGroup; } }

		public Translator Translate => Translator.Instance;

		[SQLite.Net.Attributes.Ignore]
		[System.Xml.Serialization.XmlIgnore]
		[JsonIgnore]
		public bool IsOrientationPortrait
		{
			get { return _IsOrientationPortrait; }
			set
			{
				if (_IsOrientationPortrait != value)
				{
					_IsOrientationPortrait = value;
					// Like the other setters here, this goes through RaisePropertyChanged with
					// readOnly false, so a UI-only toggle also records the name and makes
					// HasChanged true.
					RaisePropertyChanged(nameof(IsOrientationPortrait));
				}
			}
		}

		[JsonIgnore]
		public ViewController ViewController => Controllers.MainController.Instance.ViewController;

		[JsonIgnore]
		public SynchroController SynchroController => Controllers.MainController.Instance.SynchroController;

		[JsonIgnore]
		public SetupViewModel Setup => App.Setup;

		[SQLite.Net.Attributes.Ignore]
		public bool IsEditable
		{
			get { return _IsEditable; }
			set
			{
				if (_IsEditable != value)
				{
					_IsEditable = value;
					RaisePropertyChanged(nameof(IsEditable));
				}
			}
		}

		[SQLite.Net.Attributes.Ignore]
		public virtual string Title
		{
			get { return _Title; }
			set
			{
				if (_Title != value)
				{
					_Title = value;
					RaisePropertyChanged(nameof(Title), false);
				}
			}
		}

		public string TypeName => GetType().Name;

		public Helpers.Colors Colors => Helpers.Colors.Instance;

		[SQLite.Net.Attributes.Ignore]
		public int ColSpanMaster
		{
			get { return _ColSpanMaster; }
			set
			{
				if (_ColSpanMaster != value)
				{
					_ColSpanMaster = value;
					RaisePropertyChanged(nameof(ColSpanMaster));
				}
			}
		}

		[SQLite.Net.Attributes.Ignore]
		public int ColSpanDetail
		{
			get { return _ColSpanDetail; }
			set
			{
				if (_ColSpanDetail != value)
				{
					_ColSpanDetail = value;
					RaisePropertyChanged(nameof(ColSpanDetail));
				}
			}
		}

		[SQLite.Net.Attributes.Ignore]
		public int ColDetail
		{
			get { return _ColDetail; }
			set
			{
				if (_ColDetail != value)
				{
					_ColDetail = value;
					RaisePropertyChanged(nameof(ColDetail));
				}
			}
		}

		[SQLite.Net.Attributes.Ignore]
		public bool HasChanged => _PropertiesChanged.Count > 0;

		/// <summary>
		/// For a model group this is the group's own GUID, which is also the key used for the view
		/// model cache in InsertOrUpdate and DeleteInternal.
		/// </summary>
		public Guid GUID => BaseModel.GUID;

		public bool IsDeletable => BaseModel.IsDeletable;

		[SQLite.Net.Attributes.Ignore]
		public bool IsSelected
		{
			get { return _IsSelected; }
			set
			{
				if (_IsSelected != value)
				{
					_IsSelected = value;
					RaisePropertyChanged(nameof(IsSelected));
				}
			}
		}

		/// <summary>
		/// Requires the wrapped model to be a BaseModelGroup.
		/// </summary>
		public T GetSubModel<T>() where T : Models.BaseModel
		{
			return ModelGroup.GetSubModel<T>();
		}

		/// <summary>
		/// Names raised during initialization are discarded, so a freshly loaded view model reports
		/// HasChanged false.
		/// </summary>
		public override bool EndInit()
		{
			_PropertiesChanged.Clear();
			return base.EndInit();
		}

		/// <summary>
		/// Resolution rules: for a group, a null name throws and any other name selects that
		/// sub-model; without a group, the name is ignored and BaseModel is returned.
		/// </summary>
		public Models.BaseModel GetModel(string modelName, string memberName = null)
		{
			if (modelName == null)
			{
				if (ModelGroup != null)
				{
					throw new NorsarixException($"In {GetType().Name} on property {memberName} InputAttribute.ModelName is mandatory.");
				}
				else return BaseModel;
			}
			else if (ModelGroup != null)
			{
				return ModelGroup.GetSubModel(modelName);
			}
			else
			{
				return BaseModel;
			}
		}

		/// <summary>
		/// Retrieve the InputAttribute, the model and the fieldName corresponding to the property. Retrieve the value in the model.
		/// </summary>
		/// <returns>The input value.</returns>
		/// <param name="memberName">Member name.</param>
		public virtual dynamic GetInputValue([CallerMemberName] string memberName = "", Components.InputAttribute overrideInputAtt = null)
		{
			// memberName defaults to the calling property, so a getter that calls GetInputValue()
			// reads the model field of the same name unless an InputAttribute redirects FieldName
			// or ModelName.
			Type type = GetType();

			PropertyInfo pi = type.GetRuntimeProperty(memberName);

			// An override attribute takes precedence. If no property of that name exists, pi is
			// null and the field name falls back to memberName.
			Components.InputAttribute inputAtt = overrideInputAtt ?? pi?.GetCustomAttribute(typeof(Components.InputAttribute)) as Components.InputAttribute;

			string field = inputAtt?.FieldName ?? memberName;

			// Without an attribute, the value is read straight from BaseModel, which for a group
			// is the group itself rather than a sub-model.
			Models.BaseModel model = inputAtt != null ? GetModel(inputAtt?.ModelName, memberName) : BaseModel;

			if (model == null)
			{
				throw new Exception($"No model found for {type.Name} on getter of property {memberName}. InputAttribute is missing?");
			}

			object value = model[field];

			// For checking-table fields the model stores a code string, which is replaced by the
			// matching entry of that table. A null or blank code yields null instead of a lookup.
			if (inputAtt?.CheckingTableID != null)
			{
				string code = value as string;

				if (!string.IsNullOrWhiteSpace(code))
				{
					value = MainController.Instance.CheckingTables[inputAtt.CheckingTableID][code];

					// Each read of such a value resets the table's sort to the single field
					// "Code".
					if (inputAtt.SortByCode)
					{
						MainController.Instance.CheckingTables[inputAtt.CheckingTableID].SortFields.Clear();
						MainController.Instance.CheckingTables[inputAtt.CheckingTableID].SortFields.Add(new SortFieldViewModel
						{
							Field = "Code"
						});
					}
				}
				else
				{
					value = null;
				}
			}
			else if (value is Guid && pi.PropertyType.GetTypeInfo().IsSubclassOf(typeof(BaseViewModel)))
			{
				// Si la propriété est une sous classe de BaseViewModel, on recherche un model avec le Guid.
				value = MainController.Instance.GetViewModelByKey(pi.PropertyType, (Guid)value); // On hydrate la vm s'il elle est en cache.
			}

			return value;
		}

		/// <summary>
		/// Retrieve the InputAttribute, the model and the fieldName corresponding to the property.
		/// </summary>
		/// <param name="memberName">Member name.</param>
		public virtual void SetInputValue(object value, [CallerMemberName] string memberName = "", Components.InputAttribute overrideInputAtt = null)
		{
			// If no property named memberName exists on the runtime type, the call does nothing.
			Type type = GetType();

			PropertyInfo pi = type.GetRuntimeProperty(memberName);

			if (pi != null)
			{
				Components.InputAttribute inputAtt = overrideInputAtt ?? pi.GetCustomAttribute(typeof(Components.InputAttribute)) as Components.InputAttribute;

				Models.BaseModel model = inputAtt != null ? GetModel(inputAtt?.ModelName, memberName) : BaseModel;

				if (model == null)
				{
					throw new Exception($"No model found for {type.Name} on setter of property {memberName}. InputAttribute is missing?");
				}

				// The ForeignKeyJoinAttribute is looked up on the model's own property that has
				// the resolved field name, not on the view model property.
				Models.ForeignKeyJoinAttribute foreignKeyJoinAtt = model.GetType().GetRuntimeProperty(inputAtt?.FieldName ?? memberName).GetCustomAttribute(typeof(Models.ForeignKeyJoinAttribute)) as Models.ForeignKeyJoinAttribute;

				string field = inputAtt?.FieldName ?? memberName;

				// When a view model is assigned to a foreign-key field, each association copies
				// the value of the associated field, taken from that view model's sub-model named
				// by the association's table, into this model's key column. This happens before
				// the value itself is stored.
				if (foreignKeyJoinAtt != null && value is BaseViewModel)
				{
					BaseViewModel vm = (BaseViewModel)value;

					foreach (KeyValuePair<Models.Field, Models.Field> association in foreignKeyJoinAtt.Associations)
					{
						Models.Field key = association.Key;

						Models.Field valueField = association.Value;

						Models.BaseModel subModel = vm.GetModel(valueField.Table);

						if (!object.Equals(model[key.Name], subModel[valueField.Name]))
						{
							model[key.Name] = subModel[valueField.Name];
						}
					}
				}

				// The value is reduced to what the model stores: the ValueMember property when one
				// is named, otherwise a view model becomes its GUID. This mirrors GetInputValue,
				// which turns a Guid back into a cached view model.
				if (value != null)
				{
					if (inputAtt?.ValueMember != null)
					{
						value = value.GetPropertyValue(inputAtt.ValueMember);
					}
					else if (value is BaseViewModel)
					{
						value = ((BaseViewModel)value).GUID;
					}
				}

				// Assigning an equal value neither writes nor raises, so it does not mark the
				// property as changed.
				if (!object.Equals(model[field], value))
				{
					model[field] = value;

					RaisePropertyChanged(memberName);
				}
			}
		}

		public DictionaryFieldMobChp mob_chp => DictionaryFieldMobChp.Instance;

		/// <summary>
		/// All models (every sub-model, or the single model) are flagged IsDeleted before
		/// DeleteInternal runs, because DeleteInternal only removes flagged models. Any exception
		/// skips setting dbResult, so the finally block rolls back and the exception propagates.
		/// </summary>
		public void Delete()
		{
			bool dbResult = false;

			MainController.Instance.DBConnection.BeginTransaction();

			try
			{
				OnDeleting();

				List<Models.BaseModel> models = null;

				if (ModelGroup != null)
				{
					models = ModelGroup.SubModels.Values.ToList();
				}
				else
				{
					models = new List<Models.BaseModel>() { BaseModel };
				}

				foreach (var model in models)
				{
					model.IsDeleted = true;
				}

				DeleteInternal();

				IsDeleted = true;

				OnDeleted();

				dbResult = true;
			}
			finally
			{
				if (dbResult)
				{
					MainController.Instance.DBConnection.Commit();
				}
				else
				{
					MainController.Instance.DBConnection.Rollback();
				}
			}
		}

		public virtual void OnDeleting() { }

		public virtual void OnDeleted() { }

		/// <summary>
		/// Removes rows only for models flagged IsDeleted. InsertOrUpdate also calls it first, so
		/// sub-models flagged for deletion are removed before the remaining ones are saved. New
		/// models have no row and are skipped both here and in the cache step.
		/// </summary>
		private void DeleteInternal()
		{
			bool dbResult = false;

			MainController.Instance.DBConnection.BeginTransaction();

			try
			{
				List<Models.BaseModel> models = null;

				if (ModelGroup != null)
				{
					models = ModelGroup.SubModels.Values.ToList();
				}
				else
				{
					models = new List<Models.BaseModel>() { BaseModel };
				}

				models = models.Where((m => m.IsDeleted)).ToList();

				foreach (Models.BaseModel model in models)
				{
					if (!model.IsNew)
					{
						// Supprime la base.
						MainController.Instance.DBConnection.Delete(model);

						if (GenerateLog)
						{
							List<Models.Log> logs = GetLogs(model.GUID);

							// If an unuploaded "C" log exists, every log for the record is removed
							// and no "D" log is written. A record created and deleted locally
							// therefore leaves no log behind.
							bool insertExist = logs.Any(log => log.OperationType == "C" && !log.Uploaded);

							// Supprime les logs du model.
							foreach (Models.Log log in logs)
							{
								MainController.Instance.DBConnection.Delete(log);
							}

							// Si l'enregistrement n'a jamais été envoyé, on ne log pas la suppression.
							if (!insertExist)
							{
								// The delete log stores the full serialized model as DataBefore.
								Models.Log log = new Models.Log();

								log.OperationType = "D";
								log.DataGuid = model.GUID;
								log.DataType = model.GetType().Name;
								log.GUID = Guid.NewGuid();
								log.CreationDate = DateTime.Now;
								log.DataBefore = NorsarixJsonConvert.SerializeObject(model);

								MainController.Instance.DBConnection.Insert(log);
							}
						}
					}
				}

				// On supprime le cache s'il ne s'agit pas d'une nouvelle vm.
				foreach (Models.BaseModel model in models.Where(m => !m.IsNew))
				{
					// The cache entry is looked up by this view model's runtime type and its own
					// GUID.
					if (MainController.Instance.CacheViewModel.TryGetValue(GetType(), out var dc))
					{
						dc.Remove(GUID);
					}
				}

				dbResult = true;
			}
			finally
			{
				if (dbResult)
				{
					MainController.Instance.DBConnection.Commit();
				}
				else
				{
					MainController.Instance.DBConnection.Rollback();
				}
			}
		}

		/// <summary>
		/// Returns null without touching the database unless the view model is new or has recorded
		/// changes. Order: pending deletions, OnSaving, a first save of new or modified models,
		/// foreign-key resolution and a second save, log merging, OnSaved, and finally acceptance
		/// of changes and a cache update.
		/// </summary>
		public virtual Models.Log InsertOrUpdate()
		{
			Models.Log ret = null;

			if (IsNew || HasChanged)
			{
				bool dbResult = false;

				MainController.Instance.DBConnection.BeginTransaction();

				try
				{
					DeleteInternal();

					OnSaving();

					var models = ModelGroup != null ? ModelGroup.SubModels.Values.Where(m => m.IsNewOrModified) : (new List<Models.BaseModel>() { BaseModel }.Where(m => m.IsNewOrModified));

					// Materialized once because the later loops iterate again after saves, and
					// AcceptChanges would make a re-evaluated IsNewOrModified filter skip models.
					models = models.ToList();

					foreach (Models.BaseModel model in models)
					{
						// A model without an identity receives a fresh GUID and is marked
						// deletable before its first save.
						if (model.GUID == Guid.Empty)
						{
							model.GUID = Guid.NewGuid();

							model.IsDeletable = true;
						}

						// Sauvegarde la base.
						MainController.Instance.DBConnection.InsertOrReplace(model);
					}

					foreach (Models.BaseModel model in models)
					{
						if (model.IsNew && ModelGroup != null)
						{
							// Only new models in a group reach this block. Each ForeignKeyJoin
							// property still holding an empty or null Guid is filled from sibling
							// sub-models that are present and not deleted. The property must be of
							// type Guid or Guid?, because the value is cast to Guid?.
							foreach (PropertyInfo modelPi in model.GetType().GetTypeInfo().DeclaredProperties)
							{
								Models.ForeignKeyJoinAttribute foreignAtt = modelPi.GetCustomAttribute(typeof(Models.ForeignKeyJoinAttribute)) as Models.ForeignKeyJoinAttribute;

								if (foreignAtt != null)
								{
									Guid? guid = (Guid?)modelPi.GetValue(model);

									if (guid == Guid.Empty || guid == null)
									{
										Type foreignType = foreignAtt.ForeignType;

										// On veut être certain pour les update que les champs GUID soit bien mis à jour, or on ne peut pas passer par la propriété Guid de la BaseViewModel.
										Models.GuidColumnAttribute att = foreignType.GetTypeInfo().GetCustomAttribute(typeof(Models.GuidColumnAttribute)) as Models.GuidColumnAttribute;

										// The foreign type must carry GuidColumnAttribute.
										// Throwing here aborts the save and rolls back the
										// transaction.
										if (att == null)
										{
											throw new NorsarixException("No GuidColumnAttribute on Model :" + foreignType.Name);
										}
										else
										{
											foreach (var association in foreignAtt.Associations)
											{
												if (association.Value != null && ModelGroup.SubModels.ContainsKey(association.Value.Table)
												&& !ModelGroup.SubModels[association.Value.Table].IsDeleted)
												{
													// For each matching association, the key column
													// takes the sibling's field value and the Guid
													// becomes the sibling's GUID. If several
													// associations match, the last one decides the Guid
													// written below.
													model[association.Key.Name] = ModelGroup.SubModels[association.Value.Table][association.Value.Name];
													guid = ModelGroup.SubModels[association.Value.Table].GUID;
												}
											}

											modelPi.SetValue(model, guid);
										}
									}
								}
							}
						}
						// Sauvegarde la base.
						MainController.Instance.DBConnection.InsertOrReplace(model);

						if (GenerateLog)
						{
							// Returns the pending unuploaded log for this record, merged into one
							// when several exist. The new changes are folded into that log instead
							// of adding a second one.
							ret = GetLastLog(model);

							if (ret != null)
							{
								Dictionary<string, object> dataBeforeExisting;

								// For an update log, the earlier DataBefore is kept and only
								// missing keys are added from the model. The oldest before-value
								// of each field therefore survives repeated saves.
								if (ret.OperationType == "U")
								{
									dataBeforeExisting = ret.DataBefore != null ? ret.GetDataBefore() : new Dictionary<string, object>();

									foreach (KeyValuePair<string, object> item in model.GetDataBefore().Where(item => !dataBeforeExisting.ContainsKey(item.Key)).ToList())
									{
										dataBeforeExisting.Add(item.Key, item.Value);
									}
								}
								else
								{
									dataBeforeExisting = null;
								}

								Dictionary<string, object> dataAfter = model.GetDataAfter();

								// For a PDF file, the bytes read from f_path are placed in the log
								// under f_data.
								if (model is Models.file)
								{
									var file = model as Models.file;
									if (file.f_type == "pdf")
									{
										dataAfter["f_data"] = solbeRel.DependencyServices.PlatformServices.Get<solbeRel.DependencyServices.IDS_FileIO>().ReadAllBytes(file.f_path);
									}
								}

								// Nouveaux champs à ajouter (nouvelle version de l'application).
								Dictionary<string, object> newFields = ret.DataAfter != null ? ret.GetDataAfter() : new Dictionary<string, object>();

								// Fields present in the previous DataAfter but absent now are
								// carried over, so changes from earlier saves stay pending.
								foreach (KeyValuePair<string, object> item in newFields.Where(item => !dataAfter.ContainsKey(item.Key)).ToList())
								{
									dataAfter.Add(item.Key, item.Value);
								}

								// Fields whose after-value equals their before-value are dropped
								// from both sides. Example: a field edited from A to B and later
								// back to A has before A and after A, so it disappears from the
								// log.
								if (ret.OperationType == "U")
								{
									// Délète tous les champs saisis avec la même valeur pour ne pas les uploader
									foreach (KeyValuePair<string, object> item in dataAfter.ToList())
									{
										object value;

										if (dataBeforeExisting.TryGetValue(item.Key, out value) && Object.Equals(value, item.Value))
										{
											dataAfter.Remove(item.Key);
											dataBeforeExisting.Remove(item.Key);
										}
									}
								}

								// Supprime le dernier log en update s'il existe. Il sera fusionné avec le nouveau d'ou les récupérations précédentes.
								MainController.Instance.DBConnection.Delete(ret);

								if (dataAfter.Count > 0)
								{
									if (ret.OperationType == "C")
									{
										ret.DataBefore = null;
									}
									else
									{
										ret.DataBefore = NorsarixJsonConvert.SerializeObject(dataBeforeExisting);
									}

									ret.DataAfter = NorsarixJsonConvert.SerializeObject(dataAfter);
									ret.GUID = Guid.NewGuid();
									ret.Uploaded = false;

									MainController.Instance.DBConnection.Insert(ret);
								}
							}
							else
							{
								// With no pending log, a fresh one is written using the code of
								// eTypeLog.C for new models and eTypeLog.U otherwise. DataBefore
								// and DataAfter are only serialized when non-empty.
								ret = new Models.Log();

								ret.GUID = Guid.NewGuid();
								ret.DataGuid = model.GUID;
								ret.DataType = model.GetType().Name;
								ret.CreationDate = DateTime.Now;
								ret.OperationType = (model.IsNew ? Models.eTypeLog.C : Models.eTypeLog.U).ToString() ?? "";

								Dictionary<string, object> log = model.GetDataBefore();
								if (log != null && log.Any())
								{
									ret.DataBefore = NorsarixJsonConvert.SerializeObject(log);
								}

								log = model.GetDataAfter();

								if (model is Models.file)
								{
									var file = model as Models.file;
									if (file.f_type == "pdf")
									{
										log["f_data"] = solbeRel.DependencyServices.PlatformServices.Get<solbeRel.DependencyServices.IDS_FileIO>().ReadAllBytes(file.f_path);
									}
								}

								if (log != null && log.Any())
								{
									ret.DataAfter = NorsarixJsonConvert.SerializeObject(log);
								}

								MainController.Instance.DBConnection.InsertOrReplace(ret);
							}
						}
					}

					// OnSaved still sees the view model and its models as new, since IsNew is
					// cleared only afterwards.
					OnSaved();

					IsNew = false;

					// AcceptChanges resets each model's change tracking, so the next save detects
					// only later edits.
					foreach (Models.BaseModel model in models)
					{
						model.AcceptChanges();

						model.IsNew = false;
					}

					// Met à jour le cache.
					if (!MainController.Instance.CacheViewModel.TryGetValue(GetType(), out var dic))
					{
						dic = new Dictionary<Guid, BaseViewModel>();
						MainController.Instance.CacheViewModel.Add(GetType(), dic);
					}

					if (!MainController.Instance.CacheViewModel[GetType()].ContainsKey(GUID))
					{
						MainController.Instance.CacheViewModel[GetType()].Add(GUID, this);
					}

					dbResult = true;
				}
				finally
				{
					if (dbResult)
					{
						MainController.Instance.DBConnection.Commit();
					}
					else
					{
						MainController.Instance.DBConnection.Rollback();
					}
				}
			}

			// When several models are saved, this is the log handled for the last one processed,
			// or null when logging is off.
			return ret;
		}

		public virtual void OnSaving() { }

		public virtual void OnSaved() { }

		/// <summary>
		/// Normally at most one unuploaded log exists per record. With more than one, an error is
		/// reported and all of them are deleted from the table. The method then returns a new,
		/// uninserted "U" log whose DataAfter holds the model's initial value for every key found
		/// in any of those logs' DataAfter. Example: logs with keys {a} and {a, b} give {a, b};
		/// keys without an initial value are dropped.
		/// </summary>
		public static Models.Log GetLastLog(Models.BaseModel model)
		{
			var logs = MainController.Instance.DBConnection.Query<Models.Log>("SELECT * FROM Log WHERE DataGUID = ? AND Uploaded = 0 ", model.GUID);

			if (logs.Count > 1)
			{
				solbeRel.iMobInsights.iMobInsightsClient.Report(new NorsarixException("Problem in imob_log. Only one insert or update must be present for " + model.GetType().Name + " data :  " +
					NorsarixJsonConvert.SerializeObject(model)), solbeRel.iMobInsights.Severity.Error, false);

				HashSet<string> keysAfter = new HashSet<string>();
				foreach (Models.Log item in logs)
				{
					if (item.DataAfter != null)
					{
						keysAfter.AddRange(item.GetDataAfter().Keys);
					}
				}

				// on supprime tous les logs non encore uploadés du m^me model pour n'en garder qu'un qui sera à jour
				MainController.Instance.DBConnection.Execute($"DELETE FROM Log WHERE DataGUID = ? AND Uploaded = 0 ", model.GUID);
				Models.Log ret = new Models.Log();
				ret.GUID = Guid.NewGuid();
				ret.DataGuid = model.GUID;
				ret.DataType = model.GetType().Name;
				ret.CreationDate = DateTime.Now;
				ret.OperationType = "U"; //on considère que c'est un "U" en attente de sync 

				var initValues = model.GetInitValues().ToDictionary(k => k.Key, v => v.Value);
				var dataAfter = new Dictionary<string, object>();
				// on garde comme valeur de base pour un champ celle de ce qui est sauvegardé dans l'appareil
				foreach (string key in keysAfter)
				{
					if (initValues.TryGetValue(key, out object value))
					{
						dataAfter.Add(key, value);
					}
				}

				// on enregistre seulement les champ modifiés
				ret.DataAfter = NorsarixJsonConvert.SerializeObject(dataAfter);
				return ret;
			}
			else
			{
				return logs.FirstOrDefault();
			}
		}

		/// <summary>
		/// Returns every log for the record, uploaded or not, oldest first.
		/// </summary>
		public static List<Models.Log> GetLogs(Guid modelGuid)
		{
			return MainController.Instance.DBConnection.Query<Models.Log>("SELECT * FROM Log WHERE DataGUID = ? ORDER BY CreationDate", modelGuid);
		}

		/// <summary>
		/// Replaces the wrapped model and copies its IsNew flag. The empty name is not recorded as
		/// a change and notifies listeners that all properties may have changed.
		/// </summary>
		public void SetModel(Models.BaseModel model)
		{
			_Model = model;

			IsNew = model.IsNew;

			RaisePropertyChanged("");
		}

		public ObservableCollection<string> PropertiesChanged => _PropertiesChanged;

		public bool IsFake { get; set; }

		[SQLite.Net.Attributes.Ignore]
		public bool GenerateLog
		{
			get { return _GenerateLog; }
			set
			{
				_GenerateLog = value;
			}
		}

		/// <summary>
		/// The name is recorded unless it is empty or readOnly is true. Notification is raised in
		/// every case.
		/// </summary>
		public void RaisePropertyChanged([CallerMemberName] string propertyName = "", bool readOnly = false)
		{
			if (propertyName != string.Empty && !readOnly)
			{
				if (!_PropertiesChanged.Contains(propertyName))
				{
					_PropertiesChanged.Add(propertyName);
				}
			}

			OnPropertyChanged(propertyName);
		}

		/// <summary>
		/// The list of changed names is copied and emptied before rejecting, so the UI can be
		/// notified again for each property that was reverted without marking it changed.
		/// </summary>
		public override void RejectChanges()
		{
			var changedProperties = _PropertiesChanged.ToList();
			_PropertiesChanged.Clear();
			// When the view model is its own model, the base implementation reverts it; otherwise
			// the wrapped model reverts its own values.
			if ((BaseModel == this))
			{
				base.RejectChanges();
			}
			else
			{
				BaseModel.RejectChanges();
			}
			foreach (var propertyName in changedProperties)
			{
				RaisePropertyChanged(propertyName, true);
			}
		}

		/// <summary>
		/// Requires _ModelType to be set and to have a public parameterless constructor. The
		/// generic subclass guarantees both through its new() constraint.
		/// </summary>
		public void InitModel()
		{
			BaseModel = (Models.BaseModel)Activator.CreateInstance(_ModelType);
		}
	}

	/// <summary>
	/// Static fields are per closed generic type, so each TModel computes its type and log flag
	/// once and shares them across instances.
	/// </summary>
	public abstract class BaseViewModel<TModel> : BaseViewModel where TModel : Models.BaseModel, new()
	{
		private static Type _TModelType;
		private static bool GENERATELOG;

		public BaseViewModel()
		{
			if (_TModelType == null)
			{
				_TModelType = typeof(TModel);

				// Logging is enabled exactly when TModel lacks DisableLogAttribute.
				GENERATELOG = _TModelType.GetTypeInfo().GetCustomAttribute<Models.DisableLogAttribute>() == null;
			}

			_ModelType = _TModelType;

			GenerateLog = GENERATELOG;
		}

		/// <summary>
		/// Since the constructor sets _ModelType, this reads the wrapped model, which stays null
		/// until assigned or created by InitModel.
		/// </summary>
		public TModel Model
		{
			get { return (TModel)BaseModel; }
			set
			{
				BaseModel = value;
			}
		}
	}
}
