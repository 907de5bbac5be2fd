/*
 * Holds an account's crystal count in a DataBindingProperty, exposed as Crystal and tagged with
 * DataBinding("mCrystal").
 */
namespace Game.GameBundle.DataModel
{
using BaseGame;

public class Account
{
    private DataBindingProperty<int> mCrystal = new DataBindingProperty<int>();

    [DataBinding("mCrystal")]
    public int Crystal
    { 
        set { this.mCrystal.Value = value; }
        get { return this.mCrystal.Value; }
    }
}
}
