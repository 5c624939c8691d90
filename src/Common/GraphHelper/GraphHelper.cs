// 绘图辅助类的命名空间:菜单(MdsMainMenu)引用了它,当前没有用到其中的类型
namespace JalleRix.Common.GraphHelper
{
}
