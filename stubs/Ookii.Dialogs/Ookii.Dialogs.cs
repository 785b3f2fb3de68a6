// Stands in for the Ookii.Dialogs library, which LineRunner imports but never calls.
namespace Ookii.Dialogs { }
