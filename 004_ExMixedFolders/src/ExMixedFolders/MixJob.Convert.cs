using System;
using Microsoft.Exchange.WebServices.Data;

namespace ExMixedFolders
{
    /// <summary>
    /// Representa una tarea de Sincronización de elementos entre Office 365 y Exchange Server.
    /// </summary>
    public partial class MixJob
    {
        #region << Metodos Internos >>
        /// <summary>
        /// Convierte un elemento ItemAttachment a Mail.
        /// </summary>
        /// <param name="mIte">Elemento Source.</param>
        /// <param name="mNew">Elemento Target.</param>
        /// <param name="mSkipBody">Se debe omitir la copia del Body</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ConvertaEmailMessage(EmailMessage mIte, EmailMessage mNew, bool mSkipBody)
        {
            // Attachments are copied unless an existing destination already has an item attachment
            // with attachments of its own. Each item attachment must be loaded before its nested
            // count can be read.
            bool mGen = true;
            if (!mNew.IsNew)
            {
                foreach (Attachment mAtt in mNew.Attachments)
                {
                    if (!(mAtt is ItemAttachment))
                        continue;
                    ItemAttachment mAiem = (ItemAttachment)mAtt;
                    mAiem.Load(new PropertyDefinitionBase[0]);
                    if (mAiem.Item.Attachments.Count > 0)
                        mGen = false;
                }
            }

            if (mGen)
                CopyAttachmentsToMimeMessage(mIte, mNew, mSkipBody);

            try
            {
                // Copiamos el cuerpo del Mensaje
                mNew.Body = new MessageBody(mIte.Body.BodyType, (string)mIte.Body.Text);
            }
            catch { }
            try
            {
                // From is only written on new items. Fallback order: From, then sender type, name
                // and address together, then sender address alone, then the SMTP address.
                bool mIsNew = mNew.IsNew;
                if (mIsNew)
                {
                    if (mIte.From != null)
                    {
                        mNew.From = new EmailAddress(mIte.From.Name, mIte.From.Address, mIte.From.RoutingType);
                    }
                    else
                    {
                        // Inicializamos Variables.
                        object mSADT = null;
                        object mSADN = null;
                        object mSADA = null;
                        if (mIte.TryGetProperty(PropertyInformation.KnownExtendedProperties.Instance.PidTagSenderAddressType, out mSADT) &&
                            mIte.TryGetProperty(PropertyInformation.KnownExtendedProperties.Instance.PidTagSenderName, out mSADN) &&
                            mIte.TryGetProperty(PropertyInformation.KnownExtendedProperties.Instance.PidTagSenderEmailAddress, out mSADA))
                        {
                            mNew.From = new EmailAddress(mSADN.ToString(), mSADA.ToString(), mSADT.ToString());
                        }
                        // Consultamos Dirección del Remitente.
                        else if (mIte.TryGetProperty(PropertyInformation.KnownExtendedProperties.Instance.PidTagSenderEmailAddress, out mSADA))
                        {
                            // Consultamos Nombre del Remitente.
                            mIte.TryGetProperty(PropertyInformation.KnownExtendedProperties.Instance.PidTagSenderName, out mSADN);
                            mNew.From = new EmailAddress(mSADA.ToString());
                        }
                        // Consultamos Dirección SMTP.
                        else if (mIte.TryGetProperty(PropertyInformation.KnownExtendedProperties.Instance.PidTagSenderSmtpAddress, out mSADA))
                        {
                            mNew.From = new EmailAddress(mSADA.ToString());
                        }
                    }
                }
            }
            catch { }

            // Copiamos el destinatario Principal.
            try
            {
                // Each list is cleared first so a rerun replaces recipients instead of appending.
                // Entries without an address are skipped. mOk refers to the same EmailAddress
                // object as mT, so the source recipient's Name is cleared too.
                mNew.ToRecipients.Clear();
                // Iteramos la colección de direcciones. To
                foreach (EmailAddress mT in mIte.ToRecipients)
                {
                    EmailAddress mOk = mT;
                    if (string.IsNullOrEmpty(mT.Address))
                        continue;
                    mOk.Name = null;
                    mNew.ToRecipients.Add(mOk);
                }
            }
            catch { }
            // Copiamos los destinatarios en Copia.
            try
            {
                // Same clear-and-copy rule as the To list.
                mNew.CcRecipients.Clear();
                // Iteramos la colección de direcciones.
                foreach (EmailAddress mT in mIte.CcRecipients)
                {
                    EmailAddress mOk = mT;
                    if (string.IsNullOrEmpty(mT.Address))
                        continue;
                    mOk.Name = null;
                    mNew.CcRecipients.Add(mOk);
                }
            }
            catch { }
            // Copiamos los destinatarios en Copia oculta.
            try
            {
                // Same clear-and-copy rule as the To list.
                mNew.BccRecipients.Clear();
                // Iteramos la colección de direcciones.
                foreach (EmailAddress mT in mIte.BccRecipients)
                {
                    EmailAddress mOk = mT;
                    if (string.IsNullOrEmpty(mT.Address))
                        continue;
                    mOk.Name = null;
                    mNew.BccRecipients.Add(mOk);
                }
            }
            catch { }
            // Copiamos la referencia de respuesta.
            try
            {
                // Each field has its own try so one failing property does not stop the rest.
                mNew.InReplyTo = mIte.InReplyTo;
            }
            catch { }
        }

        /// <summary>
        /// Convierte un elemento ItemAttachment a Post.
        /// </summary>
        /// <param name="mIte">Elemento Source.</param>
        /// <param name="mNew">Elemento Target.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ConvertaPostItem(PostItem mIte, PostItem mNew)
        {
            // Copiamos el cuerpo del elemento.
            try
            {
                mNew.Body = mIte.Body;
            }
            catch { }
            // Copiamos las Referencias de la Conversación.
            try
            {
                // Assigns only when the text differs, avoiding writing an equal value.
                if (mNew.References != mIte.References)
                {
                    mNew.References = mIte.References;
                }
            }
            catch { }
        }
        #endregion << Metodos Internos >>
    }
}
