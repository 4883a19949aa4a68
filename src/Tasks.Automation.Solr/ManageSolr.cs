namespace Tasks.Automation.Solr
{
    using System;
    using System.Activities;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using SolrNet;
    using SolrNet.Attributes;
    using SolrNet.Commands.Parameters;
    using Tasks.Automation.Common;

    /// <summary>
    /// Sends all documents in one AddRange call. CommitWithin and Overwrite left unset are passed
    /// as null in AddParameters.
    /// </summary>
    public class Add<T> : VIPNativeActivity
    {
        [Category("Input Properties")]
        [RequiredArgument]
        public InArgument<ISolrOperations<T>> Solr { get; set; }

        [Category("Input Properties")]
        [RequiredArgument]
        public InArgument<T[]> Objects { get; set; }
        
        [Category("Input Properties")]
        public InArgument<int?> CommitWithin { get; set; }
        [Category("Input Properties")]
        public InArgument<bool?> Overwrite { get; set; }

        public override void ExecuteActivity(NativeActivityContext context)
        {
            // Only the Solr handle is checked here. Objects is a required argument.
            if (Solr.Get(context) != null)
                Solr.Get(context).AddRange(Objects.Get(context).AsEnumerable(), new AddParameters { CommitWithin = CommitWithin.Get(context), Overwrite = Overwrite.Get(context) });
            else
                throw new Exception("Solr cannot be null...");

        }

        public override void PreExecute(NativeActivityContext context)
        {

        }

        public override void PostExecute(NativeActivityContext context)
        {

        }

    }

    /// <summary>
    /// Commits the pending adds and deletes on the core behind Solr.
    /// </summary>
    public class Commit<T> : VIPNativeActivity
    {
        [Category("Input Properties")]
        [RequiredArgument]
        public InArgument<ISolrOperations<T>> Solr { get; set; }

        public override void ExecuteActivity(NativeActivityContext context)
        {
            Solr.Get(context).Commit();
        }

        public override void PreExecute(NativeActivityContext context)
        {

        }

        public override void PostExecute(NativeActivityContext context)
        {

        }
    }

    /// <summary>
    /// Discards changes on the core that are not yet committed.
    /// </summary>
    public class Rollback<T> : VIPNativeActivity
    {
        [Category("Input Properties")]
        [RequiredArgument]
        public InArgument<ISolrOperations<T>> Solr { get; set; }

        public override void ExecuteActivity(NativeActivityContext context)
        {
            Solr.Get(context).Rollback();
        }

        public override void PreExecute(NativeActivityContext context)
        {

        }

        public override void PostExecute(NativeActivityContext context)
        {

        }
    }

    /// <summary>
    /// Deletes every document that matches SolrQuery. Like the other writes here, it is not
    /// followed by a commit.
    /// </summary>
    public class DeleteByQuery<T> : VIPNativeActivity
    {

        [Category("Input Properties")]
        [RequiredArgument]
        public InArgument<ISolrOperations<T>> Solr { get; set; }

        [Category("Input Properties")]
        [RequiredArgument]
        public InArgument<ISolrQuery> SolrQuery { get; set; }

        public override void ExecuteActivity(NativeActivityContext context)
        {
            if(Solr.Get(context) != null)
                Solr.Get(context).Delete(SolrQuery.Get(context));
            else
                throw new Exception("Solr cannot be null...");

        }

        public override void PreExecute(NativeActivityContext context)
        {

        }

        public override void PostExecute(NativeActivityContext context)
        {

        }

    }

    /// <summary>
    /// Deletes the given documents by the unique key SolrNet reads from each object.
    /// </summary>
    public class Delete<T> : VIPNativeActivity
    {
        [Category("Input Properties")]
        [RequiredArgument]
        public InArgument<ISolrOperations<T>> Solr { get; set; }

        [Category("Input Properties")]
        [RequiredArgument]
        public InArgument<T[]> Objects { get; set; }

        public override void ExecuteActivity(NativeActivityContext context)
        {
            if (Solr.Get(context) != null)
                Solr.Get(context).Delete(Objects.Get(context));
            else
                throw new Exception("Solr cannot be null...");

        }

        public override void PreExecute(NativeActivityContext context)
        {

        }

        public override void PostExecute(NativeActivityContext context)
        {

        }

    }

    /// <summary>
    /// Deletes the documents whose unique keys are in IDs.
    /// </summary>
    public class DeleteById<T> : VIPNativeActivity
    {
        [Category("Input Properties")]
        [RequiredArgument]
        public InArgument<ISolrOperations<T>> Solr { get; set; }

        [Category("Input Properties")]
        [RequiredArgument]
        public InArgument<string[]> IDs { get; set; }

        public override void ExecuteActivity(NativeActivityContext context)
        {
            if (Solr.Get(context) != null)
                Solr.Get(context).Delete(IDs.Get(context));
            else
                throw new Exception("Solr cannot be null...");
        }

        public override void PreExecute(NativeActivityContext context)
        {

        }

        public override void PostExecute(NativeActivityContext context)
        {

        }

    }

    /// <summary>
    /// Runs a match-all query narrowed by each of Queries as a filter query. Optional field list,
    /// sort and extra parameters come from comma-separated text.
    /// </summary>
    public class ExecuteFilterQueries<T> : VIPNativeActivity
    {
        [Category("Input Properties")]
        [RequiredArgument]
        public InArgument<ISolrOperations<T>> Solr { get; set; }

        [Category("Input Properties")]
        [RequiredArgument]
        public InArgument<ISolrQuery[]> Queries { get; set; }

        [Category("Input Properties")]
        public InArgument<string> CommaSeparatedFields { get; set; }

        [Category("Input Properties")]
        public InArgument<string> CommaSeparatedSortOrders { get; set; }

        [Category("Input Properties")]
        [Description("Set extra parameters like timeAllowed=100,qt=dismax")]
        public InArgument<string> CommaSeparatedExtraParams { get; set; }

        [Category("Output Properties")]
        [RequiredArgument]
        public OutArgument<SolrQueryResults<T>> Results { get; set; }

        public override void ExecuteActivity(NativeActivityContext context)
        {
            QueryOptions queryOptions = new QueryOptions()
            {
                FilterQueries = Queries.Get(context)
            };
            if (!string.IsNullOrEmpty(CommaSeparatedFields.Get(context)))
            {
                // Splitting happens before "&comma;" is replaced, so escaped commas survive. E.g.
                // "a,b&comma;c" gives "a" and "b,c".
                var fieldList = CommaSeparatedFields.Get(context).Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries).ToList();
                fieldList = fieldList.Select(x => x.Replace("&comma;", ",")).ToList();
                queryOptions.Fields = fieldList;
            }

            if(!string.IsNullOrEmpty(CommaSeparatedSortOrders.Get(context)))
            {
                // Each entry goes to SortOrder.Parse, e.g. "price desc". An entry it cannot parse
                // throws and stops the activity.
                var sortList = CommaSeparatedSortOrders.Get(context).Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries).ToList();
                sortList = sortList.Select(x => x.Replace("&comma;", ",")).ToList();
                var parsedSort = new List<SortOrder>();
                foreach (var sort in sortList)
                {
                    parsedSort.Add(SortOrder.Parse(sort));
                }

                // RemoveEmptyEntries can leave no entries, e.g. for ",,". OrderBy is then left
                // unset.
                if (parsedSort.Count > 0)
                    queryOptions.OrderBy = parsedSort;
            }

            if (!string.IsNullOrEmpty(CommaSeparatedExtraParams.Get(context)))
            {
                // Pairs are separated by "," and names from values by "=", as in
                // timeAllowed=100,qt=dismax.
                var extraParams = HelperFunctions.GetDictionary(CommaSeparatedExtraParams.Get(context), ",", "=");
                queryOptions.ExtraParams = extraParams;
            }

            // SolrQuery.All matches every document, so only the filter queries narrow the results.
            SolrQueryResults<T> queryResult = Solr.Get(context).Query(SolrQuery.All, queryOptions);
            Results.Set(context, queryResult);            
        }

        public override void PreExecute(NativeActivityContext context)
        {

        }

        public override void PostExecute(NativeActivityContext context)
        {

        }
    }

    /// <summary>
    /// Runs one query with default options and returns the results.
    /// </summary>
    public class ExecuteQuery<T> : VIPNativeActivity
    {
        [Category("Input Properties")]
        [RequiredArgument]
        public InArgument<ISolrOperations<T>> Solr { get; set; }

        [Category("Input Properties")]
        [RequiredArgument]
        public InArgument<ISolrQuery> Query { get; set; }

        [Category("Output Properties")]
        [RequiredArgument]
        public OutArgument<SolrQueryResults<T>> Results { get; set; }

        public override void ExecuteActivity(NativeActivityContext context)
        {
            SolrQueryResults<T> queryResult = Solr.Get(context).Query(Query.Get(context));
            Results.Set(context, queryResult);

        }

        public override void PreExecute(NativeActivityContext context)
        {

        }

        public override void PostExecute(NativeActivityContext context)
        {

        }

    }

    /// <summary>
    /// Combines two queries with an operator given as a word or symbol.
    /// </summary>
    public class JoinSolrQuery : VIPNativeActivity
    {
        [Category("Input Properties")]
        [RequiredArgument]
        public InArgument<AbstractSolrQuery> LeftQuery { get; set; }

        [Category("Input Properties")]
        [RequiredArgument]
        public InArgument<AbstractSolrQuery> RightQuery { get; set; }

        [Category("Output Properties")]
        [RequiredArgument]
        public InArgument<string> Operator { get; set; }

        [RequiredArgument]
        public OutArgument<AbstractSolrQuery> ResultQuery { get; set; }
        
        public override void ExecuteActivity(NativeActivityContext context)
        {
            AbstractSolrQuery result = null;
            // ToUpper makes the words case-insensitive, so "and" works like "AND".
            switch (Operator.Get(context).ToUpper())
            {
                case "AND":
                case "&&":
                    result = LeftQuery.Get(context) && RightQuery.Get(context);
                    break;
                case "OR":
                case "||":
                    result = LeftQuery.Get(context) || RightQuery.Get(context);
                    break;
                // PLUS and MINUS map to the + and - operators of AbstractSolrQuery.
                case "PLUS":
                case "+":
                    result = LeftQuery.Get(context) + RightQuery.Get(context);
                    break;
                case "MINUS":
                case "-":
                    result = LeftQuery.Get(context) - RightQuery.Get(context);
                    break;
                // An unrecognized operator falls back to AND.
                default:
                    result = LeftQuery.Get(context) && RightQuery.Get(context);
                    break;
            }

            ResultQuery.Set(context, result);
        }

        public override void PreExecute(NativeActivityContext context)
        {

        }

        public override void PostExecute(NativeActivityContext context)
        {

        }

    }

    /// <summary>
    /// Builds a spatial query around a point. Distance is a whole number. Accuracy chooses between
    /// bounding-box and radius calculation.
    /// </summary>
    public class QueryByDistance : VIPNativeActivity
    {
        [Category("Input Properties")]
        [RequiredArgument]
        public InArgument<string> FieldName { get; set; }

        [Category("Input Properties")]
        [RequiredArgument]
        public InArgument<double> Latitude { get; set; }

        [Category("Input Properties")]
        [RequiredArgument]
        public InArgument<double> Longitude { get; set; }

        [Category("Input Properties")]
        [RequiredArgument]
        public InArgument<int> Distance { get; set; }

        [Category("Input Properties")]
        [RequiredArgument]
        [Description("Use CalculationAccuracy.BoundingBox or CalculationAccuracy.Radius")]
        public InArgument<CalculationAccuracy> Accuracy { get; set; }

        [Category("Output Properties")]
        [RequiredArgument]
        public OutArgument<ISolrQuery> OutQuery { get; set; }

        public override void ExecuteActivity(NativeActivityContext context)
        {
            SolrQueryByDistance result = new SolrQueryByDistance(FieldName.Get(context),
                                                                    Latitude.Get(context),
                                                                    Longitude.Get(context),
                                                                    Distance.Get(context),
                                                                    Accuracy.Get(context));
            OutQuery.Set(context, result);

        }

        public override void PreExecute(NativeActivityContext context)
        {

        }

        public override void PostExecute(NativeActivityContext context)
        {

        }

    }

    /// <summary>
    /// Builds a query that matches documents with any value in FieldName.
    /// </summary>
    public class QueryHasValue : VIPNativeActivity
    {
        [RequiredArgument]
        public InArgument<string> FieldName { get; set; }

        [RequiredArgument]
        public OutArgument<ISolrQuery> OutQuery { get; set; }
        
        public override void ExecuteActivity(NativeActivityContext context)
        {
            SolrHasValueQuery result = new SolrHasValueQuery(FieldName.Get(context));

            OutQuery.Set(context, result);

        }

        public override void PreExecute(NativeActivityContext context)
        {

        }

        public override void PostExecute(NativeActivityContext context)
        {

        }

    }

    /// <summary>
    /// Builds a query matching any of the listed values in FieldName.
    /// </summary>
    public class QueryByListOfValues : VIPNativeActivity
    {
        [Category("Input Properties")]
        [RequiredArgument]
        public InArgument<string> FieldName { get; set; }

        [Category("Input Properties")]
        [RequiredArgument]
        public InArgument<string> CommaSeparatedValues { get; set; }

        [Category("Output Properties")]
        [RequiredArgument]
        public OutArgument<ISolrQuery> OutQuery { get; set; }

        public override void ExecuteActivity(NativeActivityContext context)
        {
            // Splitting happens before "&comma;" is replaced. E.g. "x,y&comma;z" gives the values
            // "x" and "y,z". Empty entries are dropped.
            var paramsList = CommaSeparatedValues.Get(context).Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries).ToList();
            paramsList = paramsList.Select(x => x.Replace("&comma;", ",")).ToList();
            SolrQueryInList result = new SolrQueryInList(FieldName.Get(context),
                                                                    paramsList);
            OutQuery.Set(context, result);


        }

        public override void PreExecute(NativeActivityContext context)
        {

        }

        public override void PostExecute(NativeActivityContext context)
        {

        }

    }

    /// <summary>
    /// Builds a range query on FieldName from From to To. RT is the type of both bounds.
    /// </summary>
    public class QueryByRange<RT> : VIPNativeActivity
    {
        [Category("Input Properties")]
        [RequiredArgument]
        public InArgument<string> FieldName { get; set; }

        [Category("Input Properties")]
        [RequiredArgument]
        public InArgument<RT> From { get; set; }

        [Category("Input Properties")]
        [RequiredArgument]
        public InArgument<RT> To { get; set; }

        [Category("Output Properties")]
        [RequiredArgument]
        public OutArgument<ISolrQuery> OutQuery { get; set; }

        public override void ExecuteActivity(NativeActivityContext context)
        {
            SolrQueryByRange<RT> result = new SolrQueryByRange<RT>(FieldName.Get(context),
                                                                    From.Get(context),
                                                                    To.Get(context));
            OutQuery.Set(context, result);

        }

        public override void PreExecute(NativeActivityContext context)
        {

        }

        public override void PostExecute(NativeActivityContext context)
        {

        }

    }

    /// <summary>
    /// Builds a field:value query.
    /// </summary>
    public class QueryByField : VIPNativeActivity
    {
        [Category("Input Properties")]
        [RequiredArgument]
        public InArgument<string> FieldName { get; set; }

        [Category("Input Properties")]
        [RequiredArgument]
        public InArgument<string> FieldValue { get; set; }

        [Category("Input Properties")]
        public InArgument<bool> IsQuoted { get; set; }

        [Category("Output Properties")]
        [RequiredArgument]
        public OutArgument<ISolrQuery> OutQuery { get; set; }

        public override void ExecuteActivity(NativeActivityContext context)
        {
            SolrQueryByField result = new SolrQueryByField(FieldName.Get(context), FieldValue.Get(context));
            // Quoted decides whether the value is treated as a literal or passed through as query
            // syntax.
            if(IsQuoted.Get(context))
            {
                result.Quoted = true;
            }
            else
            {
                result.Quoted = false;
            }

            OutQuery.Set(context, result);

        }

        public override void PreExecute(NativeActivityContext context)
        {

        }

        public override void PostExecute(NativeActivityContext context)
        {

        }

    }

    /// <summary>
    /// Sets up the container and the mapping for T on ServerURL, then outputs the
    /// ISolrOperations&lt;T&gt; it resolves.
    /// </summary>
    public class InitiateSolr<T> : VIPNativeActivity
    {
        [Category("Input Properties")]
        [RequiredArgument]
        public InArgument<string> ServerURL { get; set; }

        [Category("Output Properties")]
        [RequiredArgument]
        public OutArgument<ISolrOperations<T>> Solr { get; set; }

        public override void ExecuteActivity(NativeActivityContext context)
        {
            // The container is set up before Init<T>, and the instance is resolved only after
            // both.
            Startup.InitContainer();
            Startup.Init<T>(ServerURL.Get(context));
            this.Solr.Set(context, Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<ISolrOperations<T>>());
        }

        public override void PreExecute(NativeActivityContext context)
        {

        }

        public override void PostExecute(NativeActivityContext context)
        {

        }
    }

    /// <summary>
    /// Wraps QueryText as raw query text, so any Solr syntax in it is parsed by the server.
    /// </summary>
    public class Query<T> : VIPNativeActivity
    {
        [Category("Input Properties")]
        [RequiredArgument]
        public InArgument<string> QueryText { get; set; }

        [Category("Output Properties")]
        [RequiredArgument]
        public OutArgument<SolrQuery> OutQuery { get; set; }

        public override void ExecuteActivity(NativeActivityContext context)
        {
            SolrQuery q = new SolrQuery(QueryText.Get(context));
            OutQuery.Set(context, q);
        }

        public override void PreExecute(NativeActivityContext context)
        {

        }

        public override void PostExecute(NativeActivityContext context)
        {

        }

    }

}
