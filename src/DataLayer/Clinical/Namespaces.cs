// Namespace that ImportRxForm imports without using any of its types.
namespace JalleRix.DataLayer.Cache { }
