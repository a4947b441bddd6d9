/*
 * Builds and runs the SQL behind paged, filtered lists of view models, and holds the list state
 * that a list screen binds to. SetSQLSelectFrom derives a SELECT, a COUNT and a DELETE text for
 * each view model type from model attributes and caches them. GetQuery then appends joins, a WHERE
 * clause built from search filters, ORDER BY and LIMIT/OFFSET, and gathers positional parameters.
 * Reads go through GetByFilters_, which filters in memory for types marked by LoadAllData and
 * queries the database otherwise, with database calls serialized by one static lock. Instance
 * members track the offset, page size, lazily read totals and the current and quick filters:
 * ResetOffset clears the list and recounts, and ReadNextData appends the next page.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;
using System.Collections.Generic;
using System.Collections;
using System.Windows.Input;
using Xamarin.Forms;
using zenteNix.Helpers;
using zenteNix.Models;
using zenteNix.Controllers;
using zenteNix.Components;
using SQLite.Net.Attributes;
using System.Reflection;
using System.Collections.Concurrent;
using zenteNix.ModelGroups;
using SQLite.Net;

namespace zenteNix.ViewModels
{
    /// <summary>
    /// Paged list of view models that also acts as its own IPagination when it builds queries. The
    /// static query dictionary is created by the first constructor call, so an instance must exist
    /// before any query text is built.
    /// </summary>
    public class BaseListViewModel : BaseViewModel, IPagination, IEnumerable
    {
        #region Database
        /// <summary>
        /// Query texts keyed first by query kind (Select, Count, Delete), then by view model type.
        /// The inner entries are filled together by SetSQLSelectFrom.
        /// </summary>
        protected static ConcurrentDictionary<eTypeQuery, ConcurrentDictionary<Type, string>> _SQLQueries;
        /// <summary>
        /// Table mapping of the model or model group behind each view model type, used to turn
        /// query rows into model objects.
        /// </summary>
        protected static ConcurrentDictionary<Type, TableMapping> _MapType = new ConcurrentDictionary<Type, TableMapping>();
        /// <summary>
        /// View model types whose rows have all been read once by LoadAllData; GetByFilters_
        /// filters these in memory instead of querying.
        /// </summary>
        protected static List<Type> _AllInCache = new List<Type>();
        /// <summary>
        /// Shared lock object that serializes the database reads and counts in this class across
        /// threads.
        /// </summary>
        private static object TOKEN = new object();
        /**
         * Retourne la liste des View models à partir des filtres
         */
        protected static List<BaseViewModel> GetByFiltersDatabase(Type viewModelType, IPagination pagination = null, params SearchFilterViewModel[] filters)
        {
            // Both building the query and running it happen under the lock, so the per-type query
            // texts and mappings are not read while another thread is filling them.
            lock (TOKEN)
            {
                // Select query, so any pagination supplies ORDER BY and LIMIT/OFFSET as well as
                // the master filter criteria.
                Query query = GetQuery(viewModelType, eTypeQuery.Select, pagination, filters);
                // Rows are materialized through the mapping stored for this view model type. Rows
                // whose EndInit returns false are dropped, and each remaining model is wrapped in
                // a view model of the requested type.
                return MainController.Instance.DBConnection.Query(_MapType[viewModelType], query.CommandText, query.Parameters)
                    .Where(model => ((BaseModel)model).EndInit()).Select(model => MainController.Instance.GetViewModelFromModel(viewModelType, (BaseModel)model)).ToList();
            }
        }

        /**
         * Si la propriété est dans une viewModel liste alors ajoute les jointures correspondantes
         */
        private static PropertyInfo GenerateJoins(TypeInfo modelOrGroupType, HashSet<string> fromJoinList, SearchCriteriumViewModel criteria)
        {
            // Stays null unless a foreign key join attribute is met. It then holds the GUID column
            // of the joined type, which is the join target.
            string foreignGuidFieldName;
            SearchFilterViewModel filter = criteria.SearchFilter;
            Type viewModelType = filter.SearchViewModelType;
            // The criterium's field name is resolved on the searched view model type into a list
            // of properties. If it cannot be resolved, the exception at the end is thrown.
            if (viewModelType.TryGetRuntimeSubProperties(criteria.FieldName, out List<PropertyInfo> Properties))
            {
                foreignGuidFieldName = null;
                foreach (PropertyInfo pAtt in Properties)
                {
                    TypeInfo subPropertyListViewModel = pAtt.PropertyType.GetTypeInfo();
                    // A property that is itself a list view model needs a join from the child
                    // table back to this model or group, built by
                    // GenerateJoinFromBaseListViewModel.
                    if (subPropertyListViewModel.IsSubclassOf(typeof(BaseListViewModel)))
                    {
                        GenerateJoinFromBaseListViewModel(modelOrGroupType, pAtt, fromJoinList);
                    }
                    else
                    {
                        InputAttribute att = pAtt.GetCustomAttribute<InputAttribute>()
                            ?? new InputAttribute(modelName: modelOrGroupType.Name, fieldName: pAtt.Name);

                        // Only properties carrying a foreign key join attribute add a join and set
                        // an alias here. Other properties add nothing in this branch.
                        if (att?.ModelName != null)
                        {
                            //Dans le cas ou l'on propose une recherche avec une caractéristique, on ajoute un Alias et on mémorise la table d'origine 
                            ForeignKeyJoinAttribute foreignKeyAttr = att.FKAtt;
                            if (foreignKeyAttr != null)
                            {
                                // The alias is kept on the criterium, so GenerateWhereCriteria
                                // later qualifies the column with the joined alias instead of the
                                // model name.
                                criteria.Alias = foreignKeyAttr.Alias;
                                foreignGuidFieldName = foreignKeyAttr.ForeignType.GetTypeInfo().GetCustomAttribute<GuidColumnAttribute>().FieldName;
                                // The joined table gets the alias and is matched on its GUID
                                // column against the attribute's model and field.
                                fromJoinList.AddLeftJoin(foreignKeyAttr.ForeignType.Name, foreignKeyAttr.Alias, foreignGuidFieldName, att.ModelName, null, att.FieldName);
                            }
                        }
                    }
                }
                // The last resolved property is the one the criterium targets. GetQuery uses it to
                // find the InputAttribute and to report it when that attribute is missing.
                return Properties.Last();
            }
            throw new Exception("Property " + criteria.FieldName + " not found in ViewModel " + filter.SearchViewModelName);
        }

        /**
         * Ajoute la liste des criteres de selection correspondant au master filter
         */
        private static Dictionary<string, SearchCriteriumViewModel> GetCriteriaWithMasterFilter(SearchFilterViewModel filter, IPagination pagination)
        {
            // The filter's own criteria, keyed by field name. The master filter entries below are
            // written into this same dictionary and returned.
            Dictionary<string, SearchCriteriumViewModel> criteriumDico = filter.CriteriumList.CriteriumDico;

            // The master filter applies to ordinary filters only, not to the quick search. The
            // cast requires any pagination passed here to be a BaseListViewModel.
            if (pagination != null && !(filter is QuickSearchFilterViewModel) && ((BaseListViewModel)pagination).SearchFilters.HasMasterFilter)
            {
                foreach (var item in ((BaseListViewModel)pagination).SearchFilters.MasterFilter.CriteriumList.Items)
                {
                    // A master criterium replaces a filter criterium with the same field name. For
                    // example, a filter on "Status" and a master criterium on "Status" leave only
                    // the master one.
                    criteriumDico[item.FieldName] = item;
                }
            }
            return criteriumDico;
        }

        /**
         * Retourne l'InputAttribute correspondant au Criterium passé en paramètre
         */
        private static InputAttribute GetInputAttributeCriteriumFieldName(SearchCriteriumViewModel criteria, TypeInfo modelOrGroupType, PropertyInfo propertyFieldName)
        {
            InputAttribute inputAtt;
            // The pseudo field "GUID" maps to the column named by the GuidColumn attribute of the
            // model or group, with the group's own name used when the attribute names no model.
            if (criteria.FieldName == "GUID")
            {
                var gca = modelOrGroupType.GetCustomAttribute<GuidColumnAttribute>();

                string modelName = gca.ModelName ?? modelOrGroupType.Name;
                inputAtt = new InputAttribute(modelName: modelName, fieldName: gca.FieldName);
            }
            else
            {
                inputAtt = propertyFieldName.GetCustomAttribute<InputAttribute>();
            }
            // Fallback when the resolved property has no attribute: a same-named property on the
            // model or group type supplies the table and column names. If there is none, null is
            // returned and GetQuery reports the property.
            if (inputAtt == null)
            {
                PropertyInfo proDest = modelOrGroupType.AsType().GetRuntimeProperty(criteria.FieldName);
                if (proDest != null)
                {
                    inputAtt = new InputAttribute(modelName: modelOrGroupType.Name, fieldName: proDest.Name);
                }
            }

            return inputAtt;
        }


        /**
         * Retourne la chaine SQL ordonnée à partir des SortFields des filtres et du pagination passés en paramètre
         */
        private static string GetOrderBySQL(IPagination pagination, Type viewModelType, SearchFilterViewModel[] filters, HashSet<string> fromJoinList, List<object> sqlFromParameters)
        {
            // Each entry becomes one "column direction" fragment, and the fragments are joined
            // with commas at the end.
            List<string> orderBy = new List<string>();
            var sortFields = GetSortFieldsFromFilters(pagination, filters);
            // The merged sort fields are stored on the pagination, so the caller can see which
            // sort was really applied.
            pagination.CurrentSortFields = sortFields;
            foreach (var sortField in sortFields.Values)
            {
                // The sort field name is looked up as a property of the view model type, and its
                // InputAttribute gives the real table and column.
                InputAttribute inputSortField = viewModelType.GetRuntimeProperty(sortField.Field).GetCustomAttribute<InputAttribute>();
                if (inputSortField != null && inputSortField.ModelName != null && inputSortField.FieldName != null)
                {
                    // Columns backed by a checking table are sorted by the label of the joined row
                    // (atab_lib) rather than by the stored code. For field "Kind" the alias is
                    // "agr_Kind".
                    if (inputSortField.CheckingTableID != null)
                    {
                        var tableAlias = "agr_" + sortField.Field;
                        orderBy.Add(tableAlias + ".atab_lib " + sortField.SortWay.ToString());
                        // The table id is added to the FROM parameters only when this call returns
                        // true, so a join that is already listed gets no second parameter.
                        if (fromJoinList.AddLeftJoinAgrTab(tableAlias, inputSortField.ModelName, inputSortField.FieldName))
                            sqlFromParameters.Add(inputSortField.CheckingTableID);
                    }
                    else if (sortField.CaseSensitive)
                    {
                        orderBy.Add(inputSortField.ModelName + "." + inputSortField.FieldName + " " + sortField.SortWay.ToString());
                    }
                    else
                    {
                        // Case-insensitive sort by wrapping the column in UPPER. For example,
                        // field Client.cli_name with SortWay ASC gives "UPPER (Client.cli_name)
                        // ASC".
                        orderBy.Add("UPPER (" + inputSortField.ModelName + "." + inputSortField.FieldName + ") " + sortField.SortWay.ToString());
                    }
                }
                else
                {
                    // Without usable attribute data the view model type name is used as the table
                    // qualifier together with the raw sort field name.
                    orderBy.Add(viewModelType.Name + "." + sortField.Field + " " + sortField.SortWay.ToString());
                }
            }
            return string.Join(",", orderBy);
        }

        /**
         * Retourne un query avec la commande SQL et les paramètres en fonction du type de requète, des filtres de recherche ,des filtres de recherche et du pagination
         */
        protected static Query GetQuery(Type viewModelType, eTypeQuery typeQuery, IPagination pagination = null, params SearchFilterViewModel[] filters)
        {
            string sqlFilter = null;

            List<object> sqlWhereParameters = new List<object>();
            List<object> sqlFromParameters = new List<object>();
            // Makes sure the cached SELECT, COUNT and DELETE texts and the table mapping exist for
            // this type before the lookup on the next line.
            SetSQLSelectFrom(viewModelType);
            // Base text for the requested kind: column list and FROM with its joins for Select,
            // COUNT(DISTINCT guid) for Count, DELETE for Delete.
            string sqlFrom = _SQLQueries[typeQuery][viewModelType];

            //On nettoi les filtres en cas de filtres à null envoyés en paramètre
            if (filters != null)
            {
                // Callers may pass null filters, for example SetTotalCount passes (CurrentFilter,
                // null); they are removed here so later loops need no null checks.
                filters = filters.ToList().Where(f => f != null).ToArray();
            }

            //Récupère le TypeInfo du modelGroup ou du model
            TypeInfo modelOrGroupType = GetModelOrModelGroupType(viewModelType);//peut etre un viewModelGroup ou si pas de viewModelGroup le model

            // Joins added while building criteria and the sort. A HashSet keeps each identical
            // join text only once.
            HashSet<string> fromJoinList = new HashSet<string>();

            if (filters != null)
            {
                List<string> sqlFilterList = new List<string>();

                // Properties lacking table or column information are collected across all filters
                // and reported in one exception after the loop.
                List<PropertyInfo> pAttsNotFounds = new List<PropertyInfo>();
                foreach (SearchFilterViewModel filter in filters)
                {
                    List<string> sqlWhereCriteriaList = new List<string>();
                    if (filter != null)
                    {
                        // Criteria inside a quick search are combined with OR, so the text may
                        // match any column. Criteria of other filters are combined with AND.
                        string whereConcatener = filter is QuickSearchFilterViewModel ? " OR " : " AND ";
                        Dictionary<string, SearchCriteriumViewModel> criteriumDico = GetCriteriaWithMasterFilter(filter, pagination);

                        foreach (var criteria in criteriumDico.Values)
                        {
                            // Criteria with a blank value are skipped and add no condition, except
                            // IsNull and NotIsNull, which need no value.
                            if (string.IsNullOrWhiteSpace(criteria.Value?.ToString() ?? "") == false || criteria.Operator == eTypeOperator.IsNull || criteria.Operator == eTypeOperator.NotIsNull)
                            {
                                // Adds any joins the criterium needs and returns the property it
                                // targets; the join step can also set the criterium's alias used
                                // below.
                                PropertyInfo pAtt = GenerateJoins(modelOrGroupType, fromJoinList, criteria);


                                InputAttribute inputAtt = GetInputAttributeCriteriumFieldName(criteria, modelOrGroupType, pAtt);

                                if (inputAtt != null && inputAtt.FieldName != null)
                                {
                                    GenerateWhereCriteria(criteria, modelOrGroupType, inputAtt, sqlWhereCriteriaList, sqlWhereParameters, pAtt, fromJoinList, sqlFromParameters);
                                }
                                else
                                {
                                    // Reported together with the other unresolved properties by
                                    // the exception after the filter loop.
                                    pAttsNotFounds.Add(pAtt);
                                }
                            }
                        }

                        // concatene les conditions de chaque colonnes pour un même filtre
                        if (sqlWhereCriteriaList.Count > 0)
                        {
                            // Example: two criteria of an ordinary filter give "( A.x = ? AND"
                            // plus a newline plus "B.y = ? ) ".
                            string sqlFilterPartial = "( " + string.Join(whereConcatener + Environment.NewLine, sqlWhereCriteriaList) + " ) ";
                            sqlFilterList.Add(sqlFilterPartial);
                        }
                    }
                }
                // Thrown only after every filter has been processed, so the message lists all
                // properties lacking a ModelName and FieldName at once.
                if (pAttsNotFounds.Count > 0)
                {
                    throw new NorsarixException("For the model " + viewModelType.Name + " : No InputAttribute found on properties "
                        + String.Join(",", pAttsNotFounds.Select(p => p.Name)) + " (ModelName and FieldName are mandatory)");
                }

                //concatene les filtres
                sqlFilter = string.Join(" AND ", sqlFilterList);
                // When every criterium was blank, the joined text is empty and no WHERE clause is
                // added.
                if (sqlFilter != string.Empty)
                {
                    sqlFilter = " WHERE " + sqlFilter;
                }
            }

            // on cree la partie 'order By' en fonction du type de requete
            string orderBySql = null;
            // Count and Delete queries never get an ORDER BY. Only a Select with a pagination is
            // sorted.
            if (pagination != null && typeQuery == eTypeQuery.Select)
            {
                // Runs after the WHERE part, so any checking-table joins it adds still land in the
                // join list, and their parameters land in the FROM parameter list.
                orderBySql = GetOrderBySQL(pagination, viewModelType, filters, fromJoinList, sqlFromParameters);
            }


            // creation de la requete
            string sql = sqlFrom + string.Join("\n", fromJoinList) + sqlFilter
                + (!string.IsNullOrEmpty(orderBySql) ? " ORDER BY " + orderBySql : null);

                // on ajoute la limitation d'element et le decalage s'il y a pagination
                if (pagination != null && pagination.NbItemToLoad > 0 && typeQuery == eTypeQuery.Select)
            {
                // Example: a page size of 20 at offset 40 appends " LIMIT 20 OFFSET 40". A page
                // size of 0 reads every row.
                sql += " LIMIT " + pagination.NbItemToLoad + " OFFSET " + pagination.Offset;
            }
            //on construit un tableau d'object paramètres de SELECT, suivi de WHERE
            var parameters = sqlFromParameters.Concat(sqlWhereParameters).ToArray();
            // The query carries the finished SQL and its ordered parameter array for the
            // connection to run.
            return new Query() { CommandText = sql, Parameters = parameters };
        }

        /// <summary>
        /// Ajoute le crit au sqlWhereCriteriaList et le paramètre associé au criteria au sqlWhereParameters
        /// </summary>
        /// <param name="criteria"></param>
        /// <param name="modelOrGroupType"></param>
        /// <param name="inputAtt"></param>
        /// <param name="sqlWhereCriteriaList"></param>
        /// <param name="sqlWhereParameters"></param>
        /// <param name="propertyFieldName"></param>
        /// <param name="fromJoinList"></param>
        /// <param name="sqlFromParameters"></param>
        private static void GenerateWhereCriteria(SearchCriteriumViewModel criteria, TypeInfo modelOrGroupType, InputAttribute inputAtt, List<string> sqlWhereCriteriaList, List<object> sqlWhereParameters, PropertyInfo propertyFieldName, HashSet<string> fromJoinList, List<object> sqlFromParameters)
        {

            // The filter is needed below to tell quick search criteria apart from ordinary ones.
            SearchFilterViewModel filter = criteria.SearchFilter;

            // Any non-string collection value is treated as an IN list, whatever operator was set.
            // A string is excluded because it is itself enumerable.
            if (!(criteria.Value is string) && criteria.Value is IEnumerable)
            {
                criteria.Operator = eTypeOperator.List;
            }


            // The table qualifier is chosen in this order: the join alias set by GenerateJoins,
            // then the attribute's model name, then the model or group type name.
            var modelName = criteria.Alias ?? (inputAtt.ModelName ?? modelOrGroupType.Name);



            // A criterium with its own SQL is used as a format string, with {0} replaced by the
            // qualified column, and its raw value becomes the single parameter. The operator logic
            // below is skipped.
            if (criteria.SQL != null)
            {
                sqlWhereCriteriaList.Add(string.Format(criteria.SQL, modelName + "." + inputAtt.FieldName));
                sqlWhereParameters.Add(criteria.Value);
                return;
            }
            string operationSQL;
            // Maps the operator to its SQL text. Any operator not listed, including Equals,
            // becomes " = ".
            switch (criteria.Operator)
            {
                case eTypeOperator.Like:
                    operationSQL = " LIKE ";
                    break;
                case eTypeOperator.List:
                    operationSQL = " IN ";
                    break;
                case eTypeOperator.NotEquals:
                    operationSQL = " != ";
                    break;
                case eTypeOperator.NotIsNull:
                    operationSQL = " IS NOT NULL ";
                    break;
                case eTypeOperator.IsNull:
                    operationSQL = " IS NULL ";
                    break;
                case eTypeOperator.GreaterThanEquals:
                    operationSQL = " >= ";
                    break;
                case eTypeOperator.LowerThanEquals:
                    operationSQL = " <= ";
                    break;
                case eTypeOperator.LowerThan:
                    operationSQL = " < ";
                    break;
                case eTypeOperator.Equals:
                default:
                    operationSQL = " = ";
                    break;
            }





            // Dans le cas de la table AGR_TAB on ne fait pas la concaténation des criteres
            if (inputAtt.CheckingTableID != null && filter is QuickSearchFilterViewModel)
            {
                // For a quick search on a checking-table column, the typed text is compared with
                // the joined label, not with the stored code.
                string tableId = inputAtt.CheckingTableID;

                // Alias named after the property. For property "Kind" this is "agr_Kind", the same
                // name GetOrderBySQL builds from the sort field.
                string alias = "agr_" + propertyFieldName.Name;
                if (fromJoinList.AddLeftJoinAgrTab(alias, modelName, inputAtt.FieldName))
                    sqlFromParameters.Add(tableId);

                if (criteria.Operator == eTypeOperator.NotIsNull || criteria.Operator == eTypeOperator.IsNull)
                {
                    // IS NULL and IS NOT NULL take no placeholder, matching the parameter switch
                    // below, which adds no value for them.
                    sqlWhereCriteriaList.Add(alias + ".atab_lib" + operationSQL);
                }
                else
                {
                    sqlWhereCriteriaList.Add(alias + ".atab_lib" + operationSQL + "?");
                }
            }
            else
            {//Dans le cas d'un opérateur de type IS NULL ou IS NOT NULL on ne met pas de '?'
                switch (criteria.Operator)
                {
                    case eTypeOperator.NotIsNull:
                    case eTypeOperator.IsNull:
                        sqlWhereCriteriaList.Add(modelName + "." + inputAtt.FieldName + operationSQL);
                        break;
                    case eTypeOperator.List:
                        // The List operator assumes the value can be cast to IList, which holds
                        // for the usual list types.
                        var subValues = (IList)criteria.Value;
                        // An empty list adds no condition at all. The parameter loop below then
                        // adds nothing either, so placeholders and parameters still match.
                        if (subValues.Count > 0)
                        {
                            List<string> subValuesJoin = new List<string>();

                            foreach (var subValue in subValues)
                                subValuesJoin.Add("?");


                            // One placeholder for each element. For example, three values give
                            // "Model.Field IN (?,?,?)".
                            sqlWhereCriteriaList.Add(modelName + "." + inputAtt.FieldName + " IN (" + string.Join(",", subValuesJoin) + ")");
                        }
                        break;
                    case eTypeOperator.Like:
                    case eTypeOperator.Equals:
                    default:
                        // Like and Equals, along with any other comparison operator, compare
                        // against a single placeholder.
                        sqlWhereCriteriaList.Add(modelName + "." + inputAtt.FieldName + operationSQL + "? ");
                        break;
                }
            }

            //si InputAttribute.ValueMember non null et que la valeur est une ViewModel ou une liste de Viewmodel, extrait de la viewModel la propriété référencée
            object parameterValue;
            // A list of view models becomes a list of their ValueMember values. A single view
            // model becomes its ValueMember value when one is set. Any other value is used as it
            // is.
            if (!(criteria.Value is List<BaseViewModel>))
            {
                if (inputAtt.ValueMember != null && criteria.Value is BaseViewModel)
                {
                    parameterValue = criteria.Value?.GetPropertyValue(inputAtt.ValueMember);
                }
                else
                {
                    parameterValue = criteria.Value;
                }
            }
            else
            {

                parameterValue = ((List<BaseViewModel>)criteria.Value).Select(vm => vm.GetPropertyValue(inputAtt.ValueMember)).ToList();
            }

            // Exactly one parameter is pushed for each placeholder written above: one for
            // comparisons, one for each list element, none for IS NULL.
            switch (criteria.Operator)
            {
                case eTypeOperator.Like:
                    // Wraps the value for a substring match. For example, "abc" becomes "%abc%",
                    // and a null value becomes "%%".
                    sqlWhereParameters.Add("%" + parameterValue?.ToString() + "%");
                    break;
                case eTypeOperator.Equals:
                case eTypeOperator.NotEquals:
                case eTypeOperator.GreaterThanEquals:
                case eTypeOperator.LowerThanEquals:
                case eTypeOperator.LowerThan:
                    sqlWhereParameters.Add(parameterValue);
                    break;
                case eTypeOperator.List:
                    foreach (var subValue in (IEnumerable)parameterValue)
                        sqlWhereParameters.Add(subValue);
                    break;
                case eTypeOperator.NotIsNull:
                case eTypeOperator.IsNull:
                    break;
            }


        }



        /**
         * Retourne le dictionnaire de SortField d'un pagination a partie de la propriété SortFiels du pagination ou des SearchCriterium des filters
         */
        private static Dictionary<string, SortFieldViewModel> GetSortFieldsFromFilters(IPagination pagination, params SearchFilterViewModel[] filters)
        {
            // Starts from the pagination's own sort fields keyed by field name. Two entries with
            // the same Field make ToDictionary throw.
            var sortFields = pagination.SortFields.ToDictionary(k => k.Field, v => v);

            foreach (var f in filters)
            {
                if (f.SortFieldList != null)
                {
                    foreach (var s in f.SortFieldList.Items)
                    {
                        // A filter's sort field replaces the pagination's one for the same field
                        // or is added. Later filters win over earlier ones.
                        sortFields[s.Field] = s;
                    }
                }
            }
            return sortFields;
        }

        /// <summary>
        /// Genere la partie LEFT JOIN de la requête pour un ViewModel qui dérive de BaseListViewModel et dont la FK sur la table mère
        /// </summary>
        /// <param name="modelOrGroupType"></param>
        /// <param name="propListViewModel"></param>
        /// <param name="fromJoinList"></param>
        private static void GenerateJoinFromBaseListViewModel(TypeInfo modelOrGroupType, PropertyInfo propListViewModel, HashSet<string> fromJoinList)
        {
            // The table the child list stores its rows in: its item view model's model or group.
            TypeInfo typeViewModel = GetModelOrModelGroupType(propListViewModel.PropertyType); //peut etre un VMG ou si pas de VMG un VM;

            // The models of the parent group, taken from the generic arguments of its base type.
            Type[] modelTypeBaseFields = modelOrGroupType.BaseType.GenericTypeArguments;


            foreach (PropertyInfo proDest in typeViewModel.AsType().GetRuntimeProperties())
            {
                ForeignKeyJoinAttribute fkJoinAtt = proDest.GetCustomAttribute<ForeignKeyJoinAttribute>();
                // Only foreign keys on the child pointing at one of the parent's models create a
                // join.
                if (fkJoinAtt != null && modelTypeBaseFields.Contains(fkJoinAtt.ForeignType))
                {
                    string guidFkJoinSourceProp = fkJoinAtt.ForeignType.GetTypeInfo().GetCustomAttribute<GuidColumnAttribute>().FieldName;
                    // The child table is joined on its foreign key property against the parent's
                    // GUID column, with the foreign key's alias used for the parent side.
                    fromJoinList.AddLeftJoin(typeViewModel.Name, null, proDest.Name, fkJoinAtt.ForeignType.Name, fkJoinAtt.Alias, guidFkJoinSourceProp);
                }
            }
        }


        /// <summary>
        /// Retourne le nombre d'éléments comptés avec le(s) filtre(s) passé(s) en paramètres
        /// </summary>
        /// <param name="viewModelType"></param>
        /// <param name="filters"></param>
        /// <returns></returns>
        public int GetCountByFiltersDatabase(Type viewModelType, params SearchFilterViewModel[] filters)
        {
            // Shares the database lock with GetByFiltersDatabase, so counts and reads never run at
            // the same time.
            lock (TOKEN)
            {
                // This instance is passed as pagination, so the master filter applies. A Count
                // query adds no ORDER BY and no LIMIT.
                Query query = GetQuery(viewModelType, eTypeQuery.Count, this, filters);
                return MainController.Instance.DBConnection.ExecuteScalar<int>(query.CommandText, query.Parameters);
            }
        }

        /*
         * retourne le TypInfo du ModelGroup correspondant au view model passé en paramètre, s'il y a un ModelGroup sinon retourne le modèle correspondant 
         * 
         **/
        private static TypeInfo GetModelOrModelGroupType(Type viewModelType)
        {
            // Starts from the given type. List view models are first swapped for their item view
            // model type.
            TypeInfo infos = viewModelType.GetTypeInfo();
            // si le filtre est sur une liste, on prend en reference le type du viewModel 
            if (infos.IsSubclassOf(typeof(BaseListViewModel)) && viewModelType != typeof(SearchFilterViewModel))
            {
                // The first generic argument of a list view model's base type is taken as the item
                // view model type. SearchFilterViewModel is excluded from this swap.
                viewModelType = infos.BaseType.GenericTypeArguments[0];
                infos = viewModelType.GetTypeInfo();
            }
            // recupere le ModelGroup si il y en a un
            Type currentType = infos.BaseType;
            // Climbs base types until one whose name starts with "BaseViewModel". Its generic
            // arguments name the model or model group behind the view model.
            while (currentType != null && !currentType.Name.StartsWith("BaseViewModel"))
                currentType = currentType.GetTypeInfo().BaseType;

            //Si on a trouvé le BaseViewModel avant d'avoir trouvé BaseViewModelGroup alors pas de modèle group (pour étendre la lib avec des modelGroup pour des ViewModel hors SQL).
            Type[] modelTypeBaseFields = currentType != null ? currentType.GenericTypeArguments : new Type[] { };

            TypeInfo modelOrGroupType;
            // With no such base or no generic argument, the type itself is used as the table
            // source.
            if (modelTypeBaseFields.Length == 0)
            {
                modelOrGroupType = infos;
            }
            else
            {
                modelOrGroupType = modelTypeBaseFields.Length > 0 ? modelTypeBaseFields[0].GetTypeInfo() : infos;
            }

            return modelOrGroupType;
        }


        /// <summary>
        /// Remplie le dictionnaire _SQLQueries {[SELECT|DELETE|COUNT], [viewModelType], sql }
        /// </summary>
        private static void SetSQLSelectFrom(Type viewModelType)
        {
            //synchronisation du dico avec un lock
            lock (_SQLQueries)
            {
                // The three query texts for a type are built together on the first request and
                // reused afterwards. The lock keeps two threads from building them at once.
                if (!_SQLQueries[eTypeQuery.Select].ContainsKey(viewModelType))
                {
                    //ajoute la partie from
                    TypeInfo typeInfo = GetModelOrModelGroupType(viewModelType);//peut etre un viewModelGroup ou si pas de viewModelGroup le model;

                    Dictionary<ModelFieldInfo, List<ModelFieldInfo>> sqlFromMembers = new Dictionary<ModelFieldInfo, List<ModelFieldInfo>>();
                    // Stores the mapping later used by GetByFiltersDatabase to read rows for this
                    // view model type.
                    _MapType.GetOrAdd(viewModelType, MainController.Instance.DBConnection.GetMapping(typeInfo.AsType()));
                    string sqlFrom = " FROM ";

                    string sqlCustomFieldsSelect = null;
                    ModelFieldInfo modelIDSource = new ModelFieldInfo();

                    var guidCol = typeInfo.GetCustomAttribute<GuidColumnAttribute>();

                    // The GUID column is required: it names the main table of the FROM clause and
                    // the column counted by the COUNT query.
                    if (guidCol == null)
                    {
                        throw new NorsarixException("Il faut mettre GuidColumn sur le model : " + typeInfo.Name);
                    }
                    //recupere la clé GUID du ViewModel ou ViewModelGroup, si elle n pas de nom de table ou pas de nom attribue alors lance une exception
                    modelIDSource.Model = guidCol.ModelName ?? typeInfo.Name; 
                    modelIDSource.Name = guidCol.FieldName;

                    // The main table comes first in the FROM clause. Joins from foreign keys are
                    // appended after the member loop.
                    sqlFrom += " " + modelIDSource.Model;

                    List<Type> models;
                    var modelGroupType = typeInfo.BaseType;
                    // cas d'un ModelGroup
                    if (modelGroupType.Name.StartsWith("BaseModelGroup"))
                    {
                        Type[] modelGroupModels = modelGroupType.GenericTypeArguments;
                        if (modelGroupModels == null || modelGroupModels.Length == 0)
                        {
                            throw new NorsarixException("Models attribute is mandatory on ModelGroup " + typeInfo.Name);

                        }

                        models = modelGroupModels.ToList();

                    }
                    else // ViewModel hors vue SQL
                    {
                        models = new List<Type> { typeInfo.AsType() };
                    }

                    foreach (Type model in models)
                    {

                        // The column list starts as "SELECT DISTINCT " and each further model is
                        // prefixed with a comma. For models A and B this gives "SELECT DISTINCT
                        // A.* , B.* ".
                        if (sqlCustomFieldsSelect == null)
                        {
                            sqlCustomFieldsSelect = "SELECT DISTINCT ";
                        }
                        else
                        {
                            sqlCustomFieldsSelect += ", ";
                        }
                        sqlCustomFieldsSelect += model.Name + ".* ";



                        //ajoute les champs spécifiques aux graphs
                        foreach (PropertyInfo proSource in typeInfo.AsType().GetRuntimeProperties())
                        {
                            SpecificFieldSQLAttribute sfInfo = proSource.GetCustomAttribute<SpecificFieldSQLAttribute>();
                            if (sfInfo != null && !sqlCustomFieldsSelect.Contains(sfInfo.SQL))
                                sqlCustomFieldsSelect += ", (" + sfInfo.SQL + ") AS " + proSource.Name;

                        }

                        foreach (PropertyInfo proSource in model.GetRuntimeProperties())
                        {
                            ModelFieldInfo modelSourceAppend = new ModelFieldInfo();
                            ModelFieldInfo modelFieldDest = new ModelFieldInfo();
                            //si present recupere l'attribut identifiant le modele vers lequel pointe la clé etrangère
                            var fkAtt = proSource.GetCustomAttribute<ForeignKeyAttribute>();

                            //si pas de join spécifié
                            var fkJoinAtt = proSource.GetCustomAttribute<ForeignKeyJoinSpecificAttribute>();
                            // Without a specific join attribute, a foreign key to another model of
                            // the same group is recorded for the grouped joins built after this
                            // loop.
                            if (fkJoinAtt == null)
                            {
                                if (fkAtt != null && models.Contains(fkAtt.ForeignType))
                                {
                                    MainController.Instance.DBConnection.GetMapping(fkAtt.ForeignType);

                                    //met en place l'information sur la colonne en rapport avec la clé primaire
                                    modelSourceAppend.Model = model.Name;
                                    modelSourceAppend.Name = proSource.Name;

                                    //recupere le modele associé à la clé etrangère
                                    TableMapping mapForeignType = MainController.Instance.DBConnection.GetMapping(fkAtt.ForeignType);
                                    //defini s'il s'agit d'une jointure perso avec un alias
                                    if (fkAtt is ForeignKeyJoinAttribute)
                                    {
                                        string alias = ((ForeignKeyJoinAttribute)fkAtt).Alias;
                                        // An aliased foreign key keeps the real table name plus
                                        // its alias, so the same table can be joined more than
                                        // once under different names.
                                        modelFieldDest.Model = mapForeignType.TableName;
                                        //lui remet son nom de table (TableAttrib)
                                        modelFieldDest.Alias = alias;
                                    }
                                    else
                                    {
                                        modelFieldDest.Model = mapForeignType.TableName;
                                    }
                                    // The join target is the primary key of the foreign table, as
                                    // given by its mapping.
                                    modelFieldDest.Name = mapForeignType.PK.PropertyName;
                                    List<ModelFieldInfo> subModelFieldDestList;
                                    // Source fields are grouped by target table, alias and key, so
                                    // several fields pointing to the same target end up in one
                                    // join entry.
                                    if (!sqlFromMembers.TryGetValue(modelFieldDest, out subModelFieldDestList))
                                    {
                                        subModelFieldDestList = new List<ModelFieldInfo>();
                                        sqlFromMembers.Add(modelFieldDest, subModelFieldDestList);
                                    }

                                    //cas des jointures sur différents champs vers une même table
                                    subModelFieldDestList.Add(modelSourceAppend);
                                }
                            }
                            else //ajoute le lien en utilisant l'attribut sql join
                            {
                                if (models.Contains(fkJoinAtt.ForeignType))
                                {
                                    // A specific join attribute supplies the whole ON clause as
                                    // text, and it is appended right after the main table.
                                    sqlFrom += " \n LEFT JOIN " + model.Name + " ON " + fkJoinAtt.SQLJoin;
                                }
                            }
                        }
                    }

                    // Keyed by the "LEFT JOIN table alias ON " text. Conditions that share the
                    // same join text are ANDed together.
                    Dictionary<string, List<string>> sqlFromJoinDico = new Dictionary<string, List<string>>();


                    if (sqlFromMembers.Count > 0)
                    {
                        foreach (KeyValuePair<ModelFieldInfo, List<ModelFieldInfo>> modelSourceInfo in sqlFromMembers)
                        {
                            foreach (ModelFieldInfo modelDestInfo in modelSourceInfo.Value)
                            {
                                //detecte si c'est une auto jointure et pour chaque ligne précise sa propre alias
                                if ((modelSourceInfo.Key.Alias ?? modelSourceInfo.Key.Model) == modelIDSource.Model)
                                {
                                    string sqlIFDest = modelSourceInfo.Key.Model + "." + modelSourceInfo.Key.Name;
                                    string sqlIdSrcAlias = (modelDestInfo.Alias ?? modelDestInfo.Model) + "." + modelDestInfo.Name;

                                    string joinTable = " \n LEFT JOIN " + modelDestInfo.Model + " " + modelDestInfo.Alias + " ON ";

                                    List<string> joinOnList;
                                    if (!sqlFromJoinDico.TryGetValue(joinTable, out joinOnList))
                                    {
                                        joinOnList = new List<string>();
                                        sqlFromJoinDico.Add(joinTable, joinOnList);
                                    }
                                    joinOnList.Add(sqlIFDest + " = " + sqlIdSrcAlias + "\n");
                                }
                                else
                                {
                                    string sqlIdSrcAlias = (modelDestInfo.Alias ?? modelDestInfo.Model) + "." + modelDestInfo.Name;
                                    string sqlIFDest = (modelSourceInfo.Key.Alias ?? modelSourceInfo.Key.Model) + "." + modelSourceInfo.Key.Name;

                                    // Otherwise the foreign table is joined under its alias. For
                                    // example, Order.CustomerId gives "LEFT JOIN Customer  ON
                                    // Order.CustomerId = Customer.Id".
                                    string joinTable = " \n LEFT JOIN " + modelSourceInfo.Key.Model + " " + modelSourceInfo.Key.Alias + " ON ";
                                    List<string> joinOnList;
                                    if (!sqlFromJoinDico.TryGetValue(joinTable, out joinOnList))
                                    {
                                        joinOnList = new List<string>();
                                        sqlFromJoinDico.Add(joinTable, joinOnList);
                                    }
                                    joinOnList.Add(sqlIdSrcAlias + " = " + sqlIFDest + "\n");

                                }
                            }
                        }
                    }

                    if (sqlFromJoinDico.Count > 0)
                    {
                        foreach (KeyValuePair<string, List<string>> sqlFromJoinEntry in sqlFromJoinDico)
                        {
                            sqlFrom += sqlFromJoinEntry.Key;

                            // Several conditions for the same join are combined, for example "A.x
                            // = B.id AND C.y = B.id".
                            sqlFrom += string.Join(" AND ", sqlFromJoinEntry.Value);
                        }

                    }
                    // The three texts share the same FROM part. Count uses DISTINCT on the GUID
                    // column so rows repeated by joins are counted once.
                    _SQLQueries[eTypeQuery.Select].GetOrAdd(viewModelType, sqlCustomFieldsSelect + sqlFrom);
                    _SQLQueries[eTypeQuery.Count].GetOrAdd(viewModelType, " SELECT COUNT(DISTINCT " + modelIDSource.Model + "." + modelIDSource.Name + " ) " + sqlFrom);
                    _SQLQueries[eTypeQuery.Delete].GetOrAdd(viewModelType, "DELETE " + sqlFrom);
                }
            }
        }

        #endregion Database

        #region Cache

        /**
   * Retourne la liste des View models en cache filtrée selon les filtres passés en paramètres
   */
        public static List<BaseViewModel> GetByFiltersCache(Type viewModelType, IPagination pagination = null, params SearchFilterViewModel[] filters)
        {
            // A type that is not in the cache, e.g. after the cache was cleared, is read from the
            // database.
            if (!MainController.Instance.CacheViewModel.ContainsKey(viewModelType))
            {
                return GetByFiltersDatabase(viewModelType, pagination, filters);
            }
            // The cache holds view models of this type. Only those passing every filter are kept,
            // and the result is made queryable so the sort extension can be applied by field name.
            IQueryable<BaseViewModel> result = MainController.Instance.CacheViewModel[viewModelType].Values
                 .Where(viewModel => CheckFilters(viewModel, filters)).AsQueryable();
            if (pagination != null)
            {
                // Sorted before the page is cut. The sort is stable, so sorting by the last field
                // first leaves the first field as the main key. Zero items to load means all.
                foreach (var sortField in Enumerable.Reverse(pagination.SortFields))
                {
                    result = result.OrderBy(sortField.Field, sortField.SortWay == eSort.DESC);
                }
                result = result.Skip(pagination.Offset);
                if (pagination.NbItemToLoad > 0)
                {
                    result = result.Take(pagination.NbItemToLoad);
                }
            }
            return result.ToList();
        }

        /**
        * Retourne true si les filtres sont vérifiés par le viewModel et false sinon
        */
        private static bool CheckFilters(BaseViewModel viewModel, params SearchFilterViewModel[] filters)
        {
            // The quick search starts false and needs one matching criterium. Other filters start
            // true and need every criterium to match. As in the database read, a criterium with a
            // blank value is skipped, so a filter left with no criteria adds no condition.
            bool filterResult = true;
            // Filters are ANDed: one filter that fails makes the whole check false.
            foreach (SearchFilterViewModel filter in filters)
            {
                bool hasCriterium = false;
                bool filterCriteriaResult;
                if (filter is QuickSearchFilterViewModel)
                {
                    filterCriteriaResult = false;
                }
                else
                {
                    filterCriteriaResult = true;
                }
                foreach (SearchCriteriumViewModel criteria in filter.CriteriumList.Items)
                {
                    if (string.IsNullOrWhiteSpace(criteria.Value?.ToString() ?? "") && criteria.Operator != eTypeOperator.IsNull && criteria.Operator != eTypeOperator.NotIsNull)
                        continue;
                    hasCriterium = true;
                    // Every criterium is compared with Object.Equals against the property value,
                    // whatever operator it carries.
                    bool currentCriteriumResult = Object.Equals(criteria.Value, viewModel.GetPropertyValue(criteria.FieldName));
                    if (filter is QuickSearchFilterViewModel)
                    {
                        filterCriteriaResult |= currentCriteriumResult;
                    }
                    else
                    {
                        filterCriteriaResult &= currentCriteriumResult;
                    }
                }
                // A filter with no non-blank criterium passes. Otherwise its combined criteria
                // result decides.
                filterResult &= filterCriteriaResult || !hasCriterium;
            }
            return filterResult;
        }


        #endregion Cache
        #region Mis en page
        /// <summary>
        /// Bindable property backing SelectedItem, one-way by default with no initial selection.
        /// </summary>
        public static readonly BindableProperty SelectedItemProperty =
          BindableProperty.Create("SelectedItem", typeof(object), typeof(BaseListViewModel), defaultValue: null, defaultBindingMode: BindingMode.OneWay);

        [Ignore]
        public List<SortFieldViewModel> SortFields { get; set; }
        /// <summary>
        /// Explicit interface member that receives the sort fields actually used by the last Select
        /// query built through GetOrderBySQL.
        /// </summary>
        Dictionary<string, SortFieldViewModel> IPagination.CurrentSortFields { get; set; }

        public virtual async Task SearchAsync(string filter, bool waitDelay = true)
        {
            // Each new search cancels the one before it, so only the latest text is searched.
            if (_Token != null)
                _Token.Cancel();

            var token = new CancellationTokenSource();
            _Token = token;
            try
            {
                // While the user types, the 500 ms delay absorbs quick keystrokes. Typing "a" then
                // "ab" within that time cancels the search for "a" before it queries.
                if (waitDelay)
                    await Task.Delay(500, token.Token);
                // The quick search runs on a worker thread so the database reads stay off the
                // caller's thread.
                await Task.Run(() => GetByQuickFilter(filter), token.Token);
            }
            catch (OperationCanceledException)
            {
            }
        }
        #endregion Mis en page
        #region Liste
        public BaseListViewModel()
        {
            SortFields = new List<SortFieldViewModel>();
            IsSearchBarVisible = true;
            // Created on the first construction only. The static query methods need these three
            // inner dictionaries before they can build any query.
            if (_SQLQueries == null)
            {
                _SQLQueries = new ConcurrentDictionary<eTypeQuery, ConcurrentDictionary<Type, string>>();
                _SQLQueries.GetOrAdd(eTypeQuery.Count, new ConcurrentDictionary<Type, string>());
                _SQLQueries.GetOrAdd(eTypeQuery.Delete, new ConcurrentDictionary<Type, string>());
                _SQLQueries.GetOrAdd(eTypeQuery.Select, new ConcurrentDictionary<Type, string>());
            }

        }


        /// <summary>
        /// A null offset means no page has been read since the last reset, and it reads as 0.
        /// </summary>
        public int Offset { get { return _Offset ?? 0; } }
        [Ignore]
        public int NbItemToLoad { get { return _NbItemToLoad; } set { _NbItemToLoad = value; } }
        /// <summary>
        /// Page size, 20 by default. A value of 0 means a single read of every matching row.
        /// </summary>
        private int _NbItemToLoad = 20;
        private int? _Offset;
        /// <summary>
        /// Cached totals. Null means the value must be counted again on the next read of the
        /// matching property.
        /// </summary>
        protected int? _TotalCount;
        protected int? _TotalCountQuickFilter;
        public async Task<BaseViewModel> CreateNewViewModel()
        {
            // The new view model is created from ViewModelType with its parameterless constructor.
            BaseViewModel newViewModel = (BaseViewModel)Activator.CreateInstance(ViewModelType);
            var genericArguments = ViewModelType.GetTypeInfo().BaseType.GenericTypeArguments;
            if (genericArguments.Length > 0)
            {
                // When the view model type is generic over its model, a fresh model of the first
                // generic argument is attached to it.
                newViewModel.SetModel((BaseModel)Activator.CreateInstance(genericArguments[0]));
            }

            // Runs the overridable setup before the new view model is handed back.
            await InitNewViewModelAsync(newViewModel);
            return newViewModel;
        }

        /// <summary>
        /// Hook for subclasses to fill in a new view model. It does nothing by default.
        /// </summary>
        protected virtual void InitNewViewModel(BaseViewModel newViewModel)
        {
        }
        protected virtual Task InitNewViewModelAsync(BaseViewModel newViewModel)
        {
            // By default the synchronous hook runs on a thread-pool task.
            return Task.Run(() =>
            {
                InitNewViewModel(newViewModel);
            });
        }

        public bool CanAdd { get; protected set; }

        public bool IsSearchBarVisible { get; protected set; }
        private bool _IsSecondStackLayoutButtonsVisible;
        public bool IsSecondStackLayoutButtonsVisible
        {
            get { return _IsSecondStackLayoutButtonsVisible; }
            set
            {
                // The change is raised only when the value really changes.
                if (_IsSecondStackLayoutButtonsVisible != value)
                {
                    _IsSecondStackLayoutButtonsVisible = value;
                    RaisePropertyChanged("IsSecondStackLayoutButtonsVisible");
                }
            }
        }

        [Ignore]
        public object SelectedItem
        {
            get
            {
                return GetValue(SelectedItemProperty);
            }
            set
            {
                // The previous selection is read first so its highlight can be cleared before the
                // new value is stored.
                var lastValue = GetValue(SelectedItemProperty);
                if (lastValue != value)
                {
                    //reset lastValue
                    if (lastValue != null && lastValue is IListViewItem)
                        ((IListViewItem)lastValue).ItemBackgroundColor = Color.FromHex("#FFFFFF");

                    SetValue(SelectedItemProperty, value);

                    if (value != null && value is IListViewItem)
                        ((IListViewItem)value).ItemBackgroundColor = Color.FromHex("#497593");

                    RaisePropertyChanged("SelectedItem");
                }
            }
        }

        public List<BaseViewModel> SelectedItems
        {
            get
            {
                // Returns the items whose IsSelected flag is set, in list order.
                IList itemsList = (IList)_Items;
                return itemsList.Cast<BaseViewModel>().Where(vm => vm.IsSelected).ToList();
            }
        }
        public ICollection Items => (ICollection)_Items;
        /// <summary>
        /// Dynamic so that AddRange and Clear can be called on the collection created by the
        /// ViewModelType setter.
        /// </summary>
        protected dynamic _Items;

        protected Type _ViewModelType;
        /// <summary>
        /// Chaque ViewModel de la liste doit contenir une liste du type des ViewModels passé en tant que type de cette classe
        /// Exemple: ListSpecificClimatisationProgramEditViewModel : BaseListViewModel<SpecificClimatisationProgramEditViewModel>
        ///          SpecificClimatisationProgramEditViewModel doit exposer une propriété publique List<TViewModel> ClimatisationProgramList { get; }
        /// </summary>
        [Ignore]
        public Type ViewModelType
        {
            get { return _ViewModelType; }
            set
            {
                // Setting the type also replaces the item collection with a new, empty one, so
                // items loaded before are dropped.
                _ViewModelType = value;
                _Items = new IrObservableCollection<BaseViewModel>();
            }
        }

        public ICommand LoadMoreCommand
        {
            get
            {
                // A new command is built on each read. The work runs on a worker thread and only
                // when more rows remain to be read.
                return new Command(() =>
                {
                    Task.Run(() =>
                    {
                        if (CanExecuteLoadMoreCommand())
                        {
                            // IsRefreshing is raised around the read so a bound list can show its
                            // loading state.
                            IsRefreshing = true;
                            ReadNextData();
                            IsRefreshing = false;
                        }
                    });
                });
            }
        }
        [Ignore]
        public bool IsRefreshing
        {
            get { return _IsRefreshing; }
            set
            {
                _IsRefreshing = value;
                RaisePropertyChanged("IsRefreshing");
            }
        }

        private bool CanExecuteLoadMoreCommand()
        {
            // With a page size of 0 everything comes in one read, so there is never more to load.
            if (NbItemToLoad != 0)
            {
                SetTotalCountQuickFilter();
                // More rows remain while the loaded count differs from the total for the current
                // and quick filters. For example, 20 loaded of 45 allows another read.
                return (Items.Count != TotalCountQuickFilter);
            }
            else
                return false;
        }
        [Ignore]
        public virtual int TotalCount
        {
            get
            {
                // The first read counts in the database through SetTotalCount, and later reads use
                // the cached value.
                SetTotalCount();
                return _TotalCount.Value;
            }
            set
            {
                _TotalCount = value;
                RaisePropertyChanged("TotalCount");
            }
        }

        [Ignore]
        public int TotalCountQuickFilter
        {
            get
            {
                // Counted lazily with both the current filter and the quick filter applied.
                SetTotalCountQuickFilter();
                return _TotalCountQuickFilter.Value;
            }
            set
            {
                _TotalCountQuickFilter = value;
                // The title count shown with the filter depends on this value, so it is raised as
                // well.
                RaisePropertyChanged("TotalCountQuickFilter");
                RaisePropertyChanged("FilterTitleCount");
            }
        }

        protected QuickSearchFilterViewModel _QuickFilter;

        public QuickSearchFilterViewModel QuickFilter
        {
            get
            {
                // Created on first use with the list's view model type name, so ViewModelType must
                // be set before this is read.
                if (_QuickFilter == null)
                {
                    _QuickFilter = new QuickSearchFilterViewModel();
                    _QuickFilter.SearchViewModelName = ViewModelType.Name;
                }
                return _QuickFilter;
            }
        }

        private SearchFilterViewModel _CurrentFilter;
        [Ignore]
        public SearchFilterViewModel CurrentFilter
        {
            get
            {
                // With no filter chosen, the default filter of SearchFilters is used. It is null
                // when no filter list exists.
                if (_CurrentFilter == null)
                    return SearchFilters?.Default;
                else
                    return _CurrentFilter;
            }
            set
            {
                _CurrentFilter = value;
                RaisePropertyChanged("CurrentFilter");
                RaisePropertyChanged("FilterTitleCount");
            }
        }
        [Ignore]
        public virtual string FilterTitleCount
        {
            // Example: a filter titled "All" with 12 matching rows gives "All (12)".
            get { return CurrentFilter.FilterTitle + " (" + TotalCountQuickFilter.ToString() + ")"; }
        }

        /// <summary>
        /// Liste des filtres / colonnes de la partie tableau du fragment - gestion des filtres par groupe de données
        /// </summary>
        private SearchFilterListViewModel _SearchFilters;
        [Ignore]
        public SearchFilterListViewModel SearchFilters
        {
            get
            {
                // The filter list is built lazily and only once ViewModelType is known. It stays
                // null before that.
                if (_SearchFilters == null && ViewModelType != null)
                {
                    _SearchFilters = new SearchFilterListViewModel(ViewModelType);
                }
                return _SearchFilters;
            }
        }

        public bool CanFilter
        {
            get
            {
                // Reads the backing field, so this is false until SearchFilters has been read at
                // least once.
                return _SearchFilters != null && _SearchFilters.HasTemplateFilter;
            }
        }

        protected CancellationTokenSource _Token;
        private bool _IsRefreshing;

        protected void SetTotalCount()
        {
            if (_TotalCount == null)
            {
                // The null second filter is removed in GetQuery, so this total counts rows of the
                // current filter only.
                TotalCount = GetCountByFiltersDatabase(ViewModelType, CurrentFilter, null);
            }
            // The quick filter total is filled in the same pass, since FilterTitleCount and the
            // load check read it.
            SetTotalCountQuickFilter();
        }

        protected void SetTotalCountQuickFilter()
        {
            if (_TotalCountQuickFilter == null)
            {
                // The count applies both filters, matching what ReadNextData loads.
                TotalCountQuickFilter = GetCountByFiltersDatabase(ViewModelType, CurrentFilter, QuickFilter);
            }
        }

        public IEnumerator GetEnumerator()
        {
            // Enumerates the items currently loaded, not every row in the database.
            return ((IEnumerable)_Items).GetEnumerator();
        }

        internal void DeleteAll()
        {
            // The page size is switched to 0 during the read and restored afterwards.
            var lastNbItemsToLoad = _NbItemToLoad;
            _NbItemToLoad = 0;
            _Offset = 0;
            // Every view model matching the current and quick filters is read without pagination
            // and deleted one by one.
            foreach (var vm in GetByFilters_(ViewModelType, null, CurrentFilter, QuickFilter))
            {
                vm.Delete();
            }
            _NbItemToLoad = lastNbItemsToLoad;
            // Clears the loaded items and recounts both totals now that the rows are gone.
            ResetOffset();
        }

        public virtual void Delete(BaseViewModel viewModel)
        {
            // The item is removed from the list, then both counts are read again.
            if (((IList)_Items).Contains(viewModel))
                ((IList)_Items).Remove(viewModel);
            // Both totals are set to null so SetTotalCount has to count again in the database.
            _TotalCount = null;
            _TotalCountQuickFilter = null;
            SetTotalCount();
        }

        public virtual void ResetOffset()
        {
            // Back to the state before the first page: no offset, no cached totals, no items. The
            // totals are then counted again.
            _Offset = null;
            _TotalCount = null;
            _TotalCountQuickFilter = null;
            _Items.Clear();
            SetTotalCount();
        }

        public void ResetQuickFilter()
        {
            if (_QuickFilter != null)
            {
                // Blank criteria are skipped when queries are built, so clearing every value makes
                // the quick filter add no condition. The list itself is not reloaded here.
                foreach (SearchCriteriumViewModel criterium in _QuickFilter.CriteriumList.Items)
                {
                    criterium.Value = null;
                }
            }
        }

        public static List<BaseViewModel> GetByFilters_(Type viewModelType, IPagination pagination = null, params SearchFilterViewModel[] filters)
        {
            // Types marked by LoadAllData are filtered in memory, and all others go to the
            // database.
            if (_AllInCache.Contains(viewModelType))
            {
                return GetByFiltersCache(viewModelType, pagination, filters);
            }
            else
            {
                return GetByFiltersDatabase(viewModelType, pagination, filters);
            }
        }

        public void GetByQuickFilter(String filter)
        {
            foreach (var criterium in QuickFilter.CriteriumList.Items)
            {
                // The same text goes into every quick criterium. Because quick criteria are ORed,
                // a row matches when any of those columns matches.
                criterium.Value = filter;
            }
            // A new search starts from the first page, with totals recounted for the new text.
            ResetOffset();
            ReadNextData();
        }

        public virtual IList ReadNextData()
        {
            // Reads when a page size is set, or, with a page size of 0, only while the list is
            // still empty.
            if (NbItemToLoad != 0 || _Items.Count == 0)
            {
                // The first read after a reset starts at 0, and each later read moves on by one
                // page. With 20 per page the offsets are 0, 20, 40.
                if (_Offset != null)
                    _Offset += NbItemToLoad;
                else
                    _Offset = 0;
                // This instance is the pagination, so its sort, offset and page size apply
                // together with the current and quick filters.
                var result = GetByFilters_(ViewModelType, this, CurrentFilter, QuickFilter);
                _Items.AddRange(result);
                return result;
            }
            else
                return (IList)_Items;
        }

        public IList GetByFilter(SearchFilterViewModel filterViewModel)
        {
            // Switching filters restarts paging and returns the first page for the new filter.
            CurrentFilter = filterViewModel;
            ResetOffset();
            return ReadNextData();
        }
        private static bool CheckFilter(BaseViewModel viewModel, params SearchFilterViewModel[] filters)
        {
            bool overallFilterCondition = true;
            foreach (SearchFilterViewModel filter in filters)
            {
                // Within one filter, criteria are ORed and the loop stops at the first match. A
                // filter with no matching criterium, or with none at all, fails the whole check.
                bool filterCondition = false;
                foreach (SearchCriteriumViewModel criterium in filter.CriteriumList.Items)
                {
                    // Criteria naming a property the view model does not have are skipped.
                    var propertyInfo = viewModel.GetType().GetRuntimeProperty(criterium.FieldName);
                    if (propertyInfo != null)
                    {
                        var propertyValue = propertyInfo.GetValue(viewModel);

                        switch (criterium.Operator)
                        {
                            case eTypeOperator.Like:
                                if (propertyValue != null)
                                {
                                    var propertyString = propertyValue.ToString();
                                    // Case-insensitive substring match. A null property value
                                    // never matches, and a null criterium value is searched as an
                                    // empty string, which matches any text.
                                    filterCondition |= propertyString.IndexOf(criterium.Value?.ToString() ?? "", StringComparison.OrdinalIgnoreCase) > -1;
                                }
                                break;
                            case eTypeOperator.NotEquals:
                                filterCondition |= !Object.Equals(propertyValue, criterium.Value);
                                break;
                            case eTypeOperator.Equals:
                                filterCondition |= Object.Equals(propertyValue, criterium.Value);
                                break;
                            case eTypeOperator.IsNull:
                                filterCondition |= criterium.Value == null;
                                break;
                            case eTypeOperator.NotIsNull:
                                filterCondition |= criterium.Value != null;
                                break;
                        }
                        if (filterCondition)
                            break;
                    }
                }
                overallFilterCondition &= filterCondition;
            }
            return overallFilterCondition;
        }

        public void LoadAllData()
        {
            // The first call reads every row of the type with no filter. The type is then marked
            // so later reads through GetByFilters_ filter the cache instead.
            if (!_AllInCache.Contains(ViewModelType))
            {
                GetByFiltersDatabase(ViewModelType);
                _AllInCache.Add(ViewModelType);
            }
        }

        #endregion Liste
    }
}
