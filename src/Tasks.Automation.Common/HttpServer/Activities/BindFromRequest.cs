using System;
using System.Activities;
using System.Activities.Validation;
using System.Activities.Hosting;
using System.ComponentModel;
using Nancy.ModelBinding;
using Nancy;

namespace Tasks.Automation.Common.HttpServer
{
    /// <summary>
    /// Bind&lt;T&gt; builds a fresh instance, so T must be a reference type with a parameterless
    /// constructor.
    /// </summary>
    public class BindFromRequest<T> : VIPNativeActivity<T> where T : class, new()
    {
        /// <summary>
        /// Binding reads the request currently held by this module.
        /// </summary>
        [RequiredArgument, Category("Input Properties")]
        public InArgument<NancyModule> NancyModule { get; set; }

        /*if UserDefaultSettings is true
         * Tags will automatically assigned based on POST / PUT JSON return body
         * [
         *   Tag(comment = "example comment1", id = 1),
         *   Tag(comment = "example comment2", id = 1)
         *  ]*/
        public InArgument<Boolean> UseDefaultSettings { get; set; }

        /// <summary>
        /// Always set, from whichever branch ran.
        /// </summary>
        [RequiredArgument, Category("Output Properties")]
        public OutArgument<T> OutObject { get; set; }

        public override void ExecuteActivity(NativeActivityContext context)
        {
            T bindObj = null;

            //default is false
            //by default, it allows to bind any request body that is a string or byte[]  / stream.
            //default binding configuration:
            //BodyOnly = false, IgnoreErrors = true, Overwrite = true
            if (!UseDefaultSettings.Get(context))
            {
                // An explicit config, so behaviour does not depend on the library's default
                // BindingConfig. An unset UseDefaultSettings reads as false and lands here.
                BindingConfig config = new BindingConfig();
                // With BodyOnly off, fields from outside the body, such as the query string or
                // form, are bound too.
                config.BodyOnly = false;
                // Values that fail to convert are skipped instead of throwing, so the output can
                // be only partly filled.
                config.IgnoreErrors = true;
                // Bound values replace any values the new instance already holds.
                config.Overwrite = true;

                bindObj = NancyModule.Get(context).Bind<T>(config);

                /*Scenarios to use this Bind
                 * 1) it is forced to use Content-Type : application/x-www-form-urlencoded or 
                 * multipart/form-data. In case of SWAGGER you will need to make sure 
                 * "Content-Type::application/x-www-form-urlencoded" is added in the header section and 
                 * in the body all the JSON strings are in key value pair (also "" needs to be replaced).
                 * Value type will need to be an integer or string.
                 *            
                 * For example in swagger 1st select [Body] then add [header :Content-Type::application/x-www-form-urlencoded]
                 * 
                 * {
                 *    "comment": "example comment1",
                 *    "id": 1
                 * }
                 * 
                 */
            }
            else
            {
                // No config is passed, so the library's own binding defaults apply.
                bindObj = NancyModule.Get(context).Bind<T>();

                /*Scenarios to use this Bind
                 * 1) if you do not set the Content-Type::application/x-www-form-urlencoded when using POST PUT body JSON type
                 * Since the requestJSON can contain different numbers of key value based on different request, for example:
                 * 
                 * [
                 *   Tag(comment = "example comment1"),
                 *   Tag(comment = "example comment2", id = 1)
                 * ]
                 * 
                 * It will bind the first JSON string that matches the JSON attirbute list in the model. In this case it will end up binding
                 * the first string
                 *  
                 * [
                 *   Tag(comment = "example comment1"),
                 * ]
                 * 
                 * Since Tag class only contains integer ID and string comment parameters
                 */
            }

            OutObject.Set(context, bindObj);

        }

        public override void PostExecute(NativeActivityContext context)
        {

        }

        public override void PreExecute(NativeActivityContext context)
        {

        }
    }
}
