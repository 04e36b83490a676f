/*
 * Adapter that shows payment methods as cards in a RecyclerView. Assigning Items replaces the
 * array and refreshes the whole list. Each view holder inflates the item layout once, then fills
 * in the title, the subtitle and an icon chosen by method type; bank icons are looked up by name
 * at runtime.
 */
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.Core.Business.PlannedPayments;
using Kontur.Elba.Mobile.Core.UI;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.PlannedPayments
{
  public class PlannedPaymentMethodsAdapter : RecyclerView.Adapter
  {
    /// <summary>
    /// Every assignment, including each one from the binder, calls NotifyDataSetChanged, so all
    /// cards are rebound; there is no per-item diff.
    /// </summary>
    public PaymentMethod[] Items { get => items; set { items = value; NotifyDataSetChanged(); } }
    private readonly LayoutInflater layoutInflater;
    private PaymentMethod[] items { get; set; }

    public PlannedPaymentMethodsAdapter(LayoutInflater layoutInflater)
    {
      this.layoutInflater = layoutInflater;
    }

    public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
    {
      // A position past the end of the array is skipped, and the holder keeps whatever it showed
      // before.
      if (position >= Items.Length)
        return;
      var item = Items[position];
      var patent = (ViewHolderPatent)viewHolder;
      patent.UpdateData(item);
    }

    public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
    {
      return new ViewHolderPatent(layoutInflater.Inflate(Resource.Layout.landing_payment_method_item, parent, false));
    }

    public override int ItemCount => items.Length;

    private class ViewHolderPatent : RecyclerView.ViewHolder
    {
      private readonly ImageView iconImage;
      private readonly SpecialTextView titleTextView;
      private readonly SpecialTextView subtitleTextView;

      public ViewHolderPatent(View itemView) : base(itemView)
      {
        iconImage = itemView.FindViewById<ImageView>(Resource.Id.icon);
        titleTextView = itemView.FindViewById<SpecialTextView>(Resource.Id.titleTextView);
        subtitleTextView = itemView.FindViewById<SpecialTextView>(Resource.Id.subtitleTextView);
      }

      public void UpdateData(PaymentMethod item)
      {
        titleTextView.Text = item.Title;
        subtitleTextView.Text = item.Subtitle;
        // A method type with no case here leaves the icon unchanged, so a recycled holder keeps
        // the icon of the item it showed before.
        switch (item.MethodType) {
          case PaymentMethodType.Bank:
            // The registry gives a drawable name that GetIdentifier resolves in this app's
            // package; GetIdentifier returns 0 when no drawable has that name.
            var bankId = BankIconRegistry.TryGetIconName(item.BankAccount);
            var bankResourceId = iconImage.Context.Resources.GetIdentifier(bankId, "drawable", iconImage.Context.PackageName);
            iconImage.SetImageResource(bankResourceId);
            break;
          case PaymentMethodType.DownloadDocuments:
            iconImage.SetImageResource(Resource.Drawable.ic_file_download_black);
            break;
          case PaymentMethodType.SelfInsurance:
            iconImage.SetImageResource(Resource.Drawable.church);
            break;
          case PaymentMethodType.NotBank:
            iconImage.SetImageResource(Resource.Drawable.mailbox);
            break;
          case PaymentMethodType.PostOffice:
            iconImage.SetImageResource(Resource.Drawable.petrol_station);
            break;
        }
      }
    }
  }
}
