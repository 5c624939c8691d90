-- Tables of the record editor's data layer (JalleRix.DataLayer.DataAccess).
-- Loaded by db/setup.sh into a freshly created database "meddoc".

-- Departments and users. user_role: Doctor or Nurse (Doctor writes DOC types, Nurse NUR types);
-- user_power: Null, Observer, Modify (may write records) or SystemUser.
CREATE TABLE dept_dict (
    dept_code   VARCHAR(20)  PRIMARY KEY,
    dept_name   VARCHAR(60)  NOT NULL
);

CREATE TABLE users (
    user_id     VARCHAR(20)  PRIMARY KEY,
    user_name   VARCHAR(40)  NOT NULL,
    dept_code   VARCHAR(20)  NOT NULL REFERENCES dept_dict,
    user_role   VARCHAR(10)  NOT NULL DEFAULT 'Doctor',
    user_power  VARCHAR(20)  NOT NULL DEFAULT 'Modify'
);

-- One row per right a user holds; right_code is the name of the UserRight property
-- (JalleRixtem, CreateDocument, OpenDocument, ...).
CREATE TABLE user_rights (
    user_id     VARCHAR(20)  NOT NULL REFERENCES users ON DELETE CASCADE,
    right_code  VARCHAR(40)  NOT NULL,
    PRIMARY KEY (user_id, right_code)
);

-- Hospital-wide options (SystemOption, DocExConfig); a missing option takes its default.
CREATE TABLE system_options (
    option_name   VARCHAR(40)  PRIMARY KEY,
    option_value  VARCHAR(200) NOT NULL
);

-- Patients and their visits. visit_type: IP (in-patient) or OP (out-patient); an IP visit
-- without discharge_time is a patient still in hospital.
CREATE TABLE patients (
    patient_id      VARCHAR(20)  PRIMARY KEY,
    patient_name    VARCHAR(40)  NOT NULL,
    gender          VARCHAR(10)  NOT NULL DEFAULT '',
    gender_code     VARCHAR(10)  NOT NULL DEFAULT '',
    birth_time      TIMESTAMP,
    birth_place     VARCHAR(60)  NOT NULL DEFAULT '',
    marital         VARCHAR(10)  NOT NULL DEFAULT '',
    marital_code    VARCHAR(10)  NOT NULL DEFAULT '',
    family_addr     VARCHAR(120) NOT NULL DEFAULT '',
    work_unit       VARCHAR(120) NOT NULL DEFAULT '',
    occupation      VARCHAR(40)  NOT NULL DEFAULT '',
    occupation_code VARCHAR(10)  NOT NULL DEFAULT '',
    race_code       VARCHAR(10)  NOT NULL DEFAULT '',
    race_name       VARCHAR(20)  NOT NULL DEFAULT '',
    confid_code     VARCHAR(10)  NOT NULL DEFAULT ''
);

CREATE TABLE visits (
    patient_id      VARCHAR(20)  NOT NULL REFERENCES patients,
    visit_id        VARCHAR(20)  NOT NULL,
    visit_type      VARCHAR(2)   NOT NULL CHECK (visit_type IN ('IP', 'OP')),
    visit_time      TIMESTAMP    NOT NULL,
    dept_code       VARCHAR(20)  NOT NULL REFERENCES dept_dict,
    inp_id          VARCHAR(20)  NOT NULL DEFAULT '',
    bed_code        VARCHAR(10)  NOT NULL DEFAULT '',
    ward_code       VARCHAR(20)  NOT NULL DEFAULT '',
    ward_name       VARCHAR(60)  NOT NULL DEFAULT '',
    care_code       VARCHAR(10)  NOT NULL DEFAULT '',
    care_name       VARCHAR(20)  NOT NULL DEFAULT '',
    diagnosis       VARCHAR(200) NOT NULL DEFAULT '',
    charge_type     VARCHAR(20)  NOT NULL DEFAULT '',
    discharge_time  TIMESTAMP,
    PRIMARY KEY (patient_id, visit_id, visit_type)
);

-- A user's reference patients (InPatientListForm, second tab).
CREATE TABLE refer_patients (
    user_id     VARCHAR(20)  NOT NULL REFERENCES users,
    patient_id  VARCHAR(20)  NOT NULL,
    visit_id    VARCHAR(20)  NOT NULL,
    visit_type  VARCHAR(2)   NOT NULL,
    PRIMARY KEY (user_id, patient_id, visit_id, visit_type),
    FOREIGN KEY (patient_id, visit_id, visit_type) REFERENCES visits
);

-- Document types. A host type (is_host_type) groups sub types (host_type_id = its id).
-- apply_evn: IP or OP; doc_right: DOC or NUR; sign_flag: NS or '' = no signature.
-- templet_data: the type's system template (may be NULL = blank record).
CREATE TABLE doc_types (
    doc_type_id     VARCHAR(20)  PRIMARY KEY,
    doc_type_name   VARCHAR(60)  NOT NULL,
    host_type_id    VARCHAR(20)  NOT NULL DEFAULT '',
    is_host_type    BOOLEAN      NOT NULL DEFAULT FALSE,
    apply_evn       VARCHAR(2)   NOT NULL,
    doc_right       VARCHAR(3)   NOT NULL,
    sign_flag       VARCHAR(10)  NOT NULL DEFAULT 'NS',
    is_repeated     BOOLEAN      NOT NULL DEFAULT TRUE,
    auto_make_title BOOLEAN      NOT NULL DEFAULT FALSE,
    is_total_page   BOOLEAN      NOT NULL DEFAULT FALSE,
    is_end_empty    BOOLEAN      NOT NULL DEFAULT FALSE,
    is_struct       BOOLEAN      NOT NULL DEFAULT TRUE,
    need_combin     BOOLEAN      NOT NULL DEFAULT FALSE,
    can_create      BOOLEAN      NOT NULL DEFAULT TRUE,
    is_valid        BOOLEAN      NOT NULL DEFAULT TRUE,
    order_value     INTEGER      NOT NULL DEFAULT 0,
    modify_time     TIMESTAMP    NOT NULL DEFAULT date_trunc('second', LOCALTIMESTAMP),
    templet_data    BYTEA
);

CREATE TABLE user_doc_types (
    user_id      VARCHAR(20)  NOT NULL REFERENCES users ON DELETE CASCADE,
    doc_type_id  VARCHAR(20)  NOT NULL REFERENCES doc_types ON DELETE CASCADE,
    PRIMARY KEY (user_id, doc_type_id)
);

-- Types a department recommends; a type listed for some department shows only there.
CREATE TABLE dept_doc_types (
    dept_code    VARCHAR(20)  NOT NULL REFERENCES dept_dict,
    doc_type_id  VARCHAR(20)  NOT NULL REFERENCES doc_types ON DELETE CASCADE,
    PRIMARY KEY (dept_code, doc_type_id)
);

-- Personal templates and template folders. parent_id: folder's templet_id ('' = top level);
-- share_level: P personal, D department, H hospital; check_status: 0 unchecked, 1 modified,
-- 2 passed, 3 not passed.
CREATE TABLE templets (
    templet_id     VARCHAR(100) PRIMARY KEY,
    templet_name   VARCHAR(100) NOT NULL,
    doc_type_id    VARCHAR(20)  NOT NULL,
    parent_id      VARCHAR(100) NOT NULL DEFAULT '',
    is_folder      BOOLEAN      NOT NULL DEFAULT FALSE,
    is_valid       BOOLEAN      NOT NULL DEFAULT TRUE,
    share_level    CHAR(1)      NOT NULL DEFAULT 'P' CHECK (share_level IN ('P', 'D', 'H')),
    creator_id     VARCHAR(20)  NOT NULL,
    creator_name   VARCHAR(40)  NOT NULL DEFAULT '',
    dept_code      VARCHAR(20)  NOT NULL DEFAULT '',
    dept_name      VARCHAR(60)  NOT NULL DEFAULT '',
    create_time    TIMESTAMP    NOT NULL DEFAULT date_trunc('second', LOCALTIMESTAMP),
    modify_time    TIMESTAMP    NOT NULL DEFAULT date_trunc('second', LOCALTIMESTAMP),
    check_status   SMALLINT     NOT NULL DEFAULT 0,
    check_message  VARCHAR(200) NOT NULL DEFAULT '',
    templet_data   BYTEA
);

CREATE TABLE dept_default_templets (
    dept_code    VARCHAR(20)  NOT NULL,
    doc_type_id  VARCHAR(20)  NOT NULL,
    templet_id   VARCHAR(100) NOT NULL REFERENCES templets ON DELETE CASCADE,
    PRIMARY KEY (dept_code, doc_type_id)
);

-- Records, one row per version: doc_id = doc_set_id || '_' || doc_version; the highest
-- version of a set is the current record, lower ones its revision history.
-- file_type: BAODIAN, SYVILOR, WINWORD or EMRPADX (the editor that opens it);
-- doc_status: 0 normal, 1 locked for revision by operator_id, 2 deleted.
CREATE TABLE med_docs (
    doc_id         VARCHAR(120) PRIMARY KEY,
    doc_set_id     VARCHAR(120) NOT NULL,
    doc_version    INTEGER      NOT NULL,
    doc_type_id    VARCHAR(20)  NOT NULL,
    doc_title      VARCHAR(100) NOT NULL DEFAULT '',
    creator_id     VARCHAR(20)  NOT NULL DEFAULT '',
    creator_name   VARCHAR(40)  NOT NULL DEFAULT '',
    doc_time       TIMESTAMP    NOT NULL,
    modifier_id    VARCHAR(20)  NOT NULL DEFAULT '',
    modifier_name  VARCHAR(40)  NOT NULL DEFAULT '',
    modify_time    TIMESTAMP    NOT NULL,
    patient_id     VARCHAR(20)  NOT NULL,
    patient_name   VARCHAR(40)  NOT NULL DEFAULT '',
    visit_id       VARCHAR(20)  NOT NULL,
    visit_time     TIMESTAMP,
    visit_type     VARCHAR(2)   NOT NULL,
    dept_code      VARCHAR(20)  NOT NULL DEFAULT '',
    dept_name      VARCHAR(60)  NOT NULL DEFAULT '',
    sign_code      VARCHAR(200) NOT NULL DEFAULT '',
    confid_code    VARCHAR(10)  NOT NULL DEFAULT '',
    order_value    INTEGER      NOT NULL DEFAULT -1,
    need_combin    BOOLEAN      NOT NULL DEFAULT FALSE,
    file_type      VARCHAR(10)  NOT NULL DEFAULT 'BAODIAN',
    file_name      VARCHAR(100) NOT NULL DEFAULT '',
    file_path      VARCHAR(200) NOT NULL DEFAULT '',
    record_time    TIMESTAMP,
    doc_status     CHAR(1)      NOT NULL DEFAULT '0' CHECK (doc_status IN ('0', '1', '2')),
    operator_id    VARCHAR(20)  NOT NULL DEFAULT '',
    operator_name  VARCHAR(40)  NOT NULL DEFAULT '',
    operate_time   TIMESTAMP,
    doc_data       BYTEA,
    UNIQUE (doc_set_id, doc_version)
);
CREATE INDEX med_docs_visit ON med_docs (patient_id, visit_id, visit_type);

-- Records written before the system (opened read-only, e.g. Word files).
CREATE TABLE past_docs (LIKE med_docs INCLUDING DEFAULTS INCLUDING CONSTRAINTS);
ALTER TABLE past_docs ADD PRIMARY KEY (doc_id);

-- Visits whose records are archived (no more revisions).
CREATE TABLE archived_visits (
    patient_id     VARCHAR(20)  NOT NULL,
    visit_id       VARCHAR(20)  NOT NULL,
    visit_type     VARCHAR(2)   NOT NULL,
    visit_time     TIMESTAMP,
    operator_id    VARCHAR(20)  NOT NULL DEFAULT '',
    operator_name  VARCHAR(40)  NOT NULL DEFAULT '',
    archive_time   TIMESTAMP    NOT NULL,
    PRIMARY KEY (patient_id, visit_id, visit_type)
);
