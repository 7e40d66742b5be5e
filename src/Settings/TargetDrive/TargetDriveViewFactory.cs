/*
 * Lets the view framework pair a TargetDriveModel, or any subclass, with a new TargetDriveView,
 * and ranks every other model as unable to create one.
 */
using System;
using Braveren.AppFramework.WPF;
using Braveren.PinnacleServices;

namespace Braveren.NGStudio.EditorComponents.Export.Settings.TargetDrive
{
    public class TargetDriveViewFactory : IViewFactory
    {
        public IView Create(IModel model, MvViewHint hint)
        {
            return new TargetDriveView();
        }

        public MvRanking GetRanking(IModel model, MvViewHint hint)
        {
            Type type = model.GetType();

            // IsAssignableFrom also matches subclasses of TargetDriveModel, giving them the same
            // ranking.
            if (!typeof(TargetDriveModel).IsAssignableFrom(type))
                return MvRanking.CANNOT_CREATE;

            return MvRanking.REAL_TYPED_MATCH;
        }
    }
}
