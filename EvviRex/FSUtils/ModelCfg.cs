/*
 * Reads model names from the models group of a model.cfg file through CfgParser and returns them
 * lowercased, without a .mdl extension.
 */
using System;

namespace EvviRex.FSUtils
{
    //-- model.cfg support ----------------------------------------------------
    public class ModelCfg : CfgParser
    {
        public ModelCfg(string filename)
            : base(filename)
        {
        }

        public string GetNormalModel()
        {
            return GetModel("normal");
        }

        public string GetInteriorModel()
        {
            return GetModel("interior");
        }

        private string GetModel(string modelType)
        {
            string model = GetItemFromGroupAsString("models", modelType).ToLower();
            // Example: Plane.MDL becomes plane; a name without .mdl is only lowercased.
            if (model.EndsWith(".mdl"))
                model = model.Substring(0, model.Length - 4);

            return model;
        }
    }
}
