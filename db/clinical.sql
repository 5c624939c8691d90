-- Clinical data for the import windows (lab tests, exams, ward orders, clinic prescriptions,
-- vital signs), the users' import styles and the element bind configs.
-- Loaded by db/setup.sh after schema.sql and seed.sql.

-- Lab tests and their result items. visit_type/visit_id: the visit that requested the test;
-- report_time NULL = no report yet. abnormal_indicator: 高, 低 or '' (normal).
CREATE TABLE lab_test_master (
    test_id         VARCHAR(20)  PRIMARY KEY,
    patient_id      VARCHAR(20)  NOT NULL,
    visit_id        VARCHAR(20)  NOT NULL,
    visit_type      VARCHAR(2)   NOT NULL,
    subject         VARCHAR(60)  NOT NULL DEFAULT '',
    specimen        VARCHAR(20)  NOT NULL DEFAULT '',
    request_time    TIMESTAMP    NOT NULL,
    request_doctor  VARCHAR(40)  NOT NULL DEFAULT '',
    report_time     TIMESTAMP,
    report_doctor   VARCHAR(40)  NOT NULL DEFAULT '',
    FOREIGN KEY (patient_id, visit_id, visit_type) REFERENCES visits
);

CREATE TABLE lab_result (
    test_id             VARCHAR(20)  NOT NULL REFERENCES lab_test_master ON DELETE CASCADE,
    item_no             INTEGER      NOT NULL,
    item_name           VARCHAR(60)  NOT NULL,
    item_result         VARCHAR(40)  NOT NULL DEFAULT '',
    item_units          VARCHAR(20)  NOT NULL DEFAULT '',
    abnormal_indicator  VARCHAR(4)   NOT NULL DEFAULT '',
    item_refer          VARCHAR(40)  NOT NULL DEFAULT '',
    PRIMARY KEY (test_id, item_no)
);

-- Exams and their reports (report_time NULL = no report yet).
CREATE TABLE exam_master (
    exam_id         VARCHAR(20)  PRIMARY KEY,
    patient_id      VARCHAR(20)  NOT NULL,
    visit_id        VARCHAR(20)  NOT NULL,
    visit_type      VARCHAR(2)   NOT NULL,
    subject         VARCHAR(60)  NOT NULL DEFAULT '',
    request_time    TIMESTAMP    NOT NULL,
    request_doctor  VARCHAR(40)  NOT NULL DEFAULT '',
    report_time     TIMESTAMP,
    report_doctor   VARCHAR(40)  NOT NULL DEFAULT '',
    FOREIGN KEY (patient_id, visit_id, visit_type) REFERENCES visits
);

CREATE TABLE exam_report (
    exam_id         VARCHAR(20)   PRIMARY KEY REFERENCES exam_master ON DELETE CASCADE,
    parameters      VARCHAR(400)  NOT NULL DEFAULT '',
    description     VARCHAR(2000) NOT NULL DEFAULT '',
    impression      VARCHAR(1000) NOT NULL DEFAULT '',
    recommendation  VARCHAR(400)  NOT NULL DEFAULT ''
);

-- Ward orders of in-patient visits. A group is one order_no: sub order 1 is the main order,
-- higher sub numbers the drugs given with it. repeat_indicator: TRUE long-term, FALSE once;
-- order_status: 1 new, 2 running, 3 stopped, 4 cancelled; stop_time NULL = not stopped.
CREATE TABLE orders (
    patient_id         VARCHAR(20)  NOT NULL,
    visit_id           VARCHAR(20)  NOT NULL,
    visit_type         VARCHAR(2)   NOT NULL DEFAULT 'IP' CHECK (visit_type = 'IP'),
    order_no           INTEGER      NOT NULL,
    order_sub_no       INTEGER      NOT NULL,
    order_class        VARCHAR(10)  NOT NULL DEFAULT '',
    order_text         VARCHAR(200) NOT NULL,
    repeat_indicator   BOOLEAN      NOT NULL DEFAULT TRUE,
    drug_billing_attr  VARCHAR(10)  NOT NULL DEFAULT '',
    dosage             VARCHAR(10)  NOT NULL DEFAULT '',
    dosage_units       VARCHAR(10)  NOT NULL DEFAULT '',
    administration     VARCHAR(20)  NOT NULL DEFAULT '',
    frequency          VARCHAR(20)  NOT NULL DEFAULT '',
    freq_detail        VARCHAR(80)  NOT NULL DEFAULT '',
    enter_time         TIMESTAMP    NOT NULL,
    stop_time          TIMESTAMP,
    doctor             VARCHAR(40)  NOT NULL DEFAULT '',
    nurse              VARCHAR(40)  NOT NULL DEFAULT '',
    order_status       VARCHAR(2)   NOT NULL DEFAULT '2',
    PRIMARY KEY (patient_id, visit_id, order_no, order_sub_no),
    FOREIGN KEY (patient_id, visit_id, visit_type) REFERENCES visits
);

-- Clinic prescriptions, one row per drug (item_no) of a prescription (presc_no).
CREATE TABLE clinic_rx (
    presc_no        VARCHAR(20)  NOT NULL,
    item_no         INTEGER      NOT NULL,
    patient_id      VARCHAR(20)  NOT NULL REFERENCES patients,
    presc_date      TIMESTAMP    NOT NULL,
    drug_name       VARCHAR(80)  NOT NULL,
    drug_spec       VARCHAR(40)  NOT NULL DEFAULT '',
    amount          VARCHAR(10)  NOT NULL DEFAULT '',
    amount_units    VARCHAR(10)  NOT NULL DEFAULT '',
    dosage          VARCHAR(10)  NOT NULL DEFAULT '',
    dosage_units    VARCHAR(10)  NOT NULL DEFAULT '',
    administration  VARCHAR(20)  NOT NULL DEFAULT '',
    frequency       VARCHAR(20)  NOT NULL DEFAULT '',
    prescriber      VARCHAR(40)  NOT NULL DEFAULT '',
    PRIMARY KEY (presc_no, item_no)
);

-- Vital signs of in-patient visits, item_no orders the items of one time point.
CREATE TABLE vital_signs (
    patient_id   VARCHAR(20)  NOT NULL,
    visit_id     VARCHAR(20)  NOT NULL,
    visit_type   VARCHAR(2)   NOT NULL DEFAULT 'IP' CHECK (visit_type = 'IP'),
    record_time  TIMESTAMP    NOT NULL,
    item_no      INTEGER      NOT NULL,
    item_name    VARCHAR(20)  NOT NULL,
    item_value   VARCHAR(20)  NOT NULL DEFAULT '',
    item_units   VARCHAR(20)  NOT NULL DEFAULT '',
    PRIMARY KEY (patient_id, visit_id, record_time, item_no),
    FOREIGN KEY (patient_id, visit_id, visit_type) REFERENCES visits
);

-- Chief complaint given at a visit (read by the bind config of 主诉).
CREATE TABLE visit_complaints (
    patient_id       VARCHAR(20)  NOT NULL,
    visit_id         VARCHAR(20)  NOT NULL,
    visit_type       VARCHAR(2)   NOT NULL,
    chief_complaint  VARCHAR(200) NOT NULL,
    PRIMARY KEY (patient_id, visit_id, visit_type),
    FOREIGN KEY (patient_id, visit_id, visit_type) REFERENCES visits
);

-- A user's import styles per import type (LAB, EXAM, ORDER, RX, VITAL); the windows use the
-- lowest config_no. second_format: the row format of lab result items (LAB only).
CREATE TABLE import_config (
    user_id         VARCHAR(20)   NOT NULL REFERENCES users ON DELETE CASCADE,
    import_type     VARCHAR(10)   NOT NULL,
    config_no       INTEGER       NOT NULL,
    config_name     VARCHAR(60)   NOT NULL DEFAULT '',
    primary_format  VARCHAR(2000) NOT NULL DEFAULT '',
    second_format   VARCHAR(2000) NOT NULL DEFAULT '',
    PRIMARY KEY (user_id, import_type, config_no)
);

-- Bound elements of a document type, filled when a new record of the type opens.
-- bind_source: SQL run with @patient_id, @visit_id and @visit_type of the current visit;
-- bind_element: "element name={0}|", {n} = column n of the first result row;
-- source_type: SQL (query on this database); sql_condition: the StructBinder properties the
-- query needs, ';'-separated (must not be empty);
-- perform_action: 0 none, 1 message then close the record, 2 message only, when the first
-- column meets perform_condition/condition_data; message_type: 0 none, 1 info, 2 warning, 3 error.
CREATE TABLE element_bind_config (
    doc_type_id        VARCHAR(20)   NOT NULL REFERENCES doc_types ON DELETE CASCADE,
    bind_no            INTEGER       NOT NULL,
    bind_element       VARCHAR(200)  NOT NULL,
    bind_source        VARCHAR(2000) NOT NULL,
    source_type        VARCHAR(10)   NOT NULL DEFAULT 'SQL',
    sql_condition      VARCHAR(200)  NOT NULL DEFAULT '',
    perform_action     INTEGER       NOT NULL DEFAULT 0,
    perform_condition  VARCHAR(10)   NOT NULL DEFAULT '',
    condition_data     VARCHAR(100)  NOT NULL DEFAULT '',
    message_type       INTEGER       NOT NULL DEFAULT 0,
    message_data       VARCHAR(200)  NOT NULL DEFAULT '',
    PRIMARY KEY (doc_type_id, bind_no)
);

-- Seed rows for the patients and visits of seed.sql: P001 visit 1 (IP, 2024-01-10 to 01-20),
-- P001 visit 2 (IP, current, since 2024-06-01), P002 visit 1 (OP, 2024-06-03).
INSERT INTO lab_test_master (test_id, patient_id, visit_id, visit_type, subject, specimen, request_time,
    request_doctor, report_time, report_doctor) VALUES
    ('L2401001', 'P001', '1', 'IP', '血常规', '全血', '2024-01-10 10:00:00', '张医生', '2024-01-10 14:30:00', '周检验'),
    ('L2401002', 'P001', '1', 'IP', 'C反应蛋白', '血清', '2024-01-10 10:00:00', '张医生', '2024-01-10 15:00:00', '周检验'),
    ('L2406001', 'P001', '2', 'IP', '血糖', '血浆', '2024-06-01 09:00:00', '张医生', '2024-06-01 11:00:00', '周检验'),
    ('L2406002', 'P001', '2', 'IP', '糖化血红蛋白', '全血', '2024-06-01 09:00:00', '张医生', '2024-06-01 16:20:00', '周检验'),
    ('L2406003', 'P001', '2', 'IP', '肝功能', '血清', '2024-06-02 07:30:00', '李医生', '2024-06-02 11:10:00', '吴检验'),
    ('L2406004', 'P001', '2', 'IP', '尿常规', '尿液', '2024-06-03 08:00:00', '张医生', NULL, ''),
    ('L2406101', 'P002', '1', 'OP', '血常规', '全血', '2024-06-03 10:40:00', '张医生', '2024-06-03 11:30:00', '周检验');

INSERT INTO lab_result (test_id, item_no, item_name, item_result, item_units, abnormal_indicator, item_refer) VALUES
    ('L2401001', 1, '白细胞计数', '12.5', '10^9/L', '高', '3.5-9.5'),
    ('L2401001', 2, '中性粒细胞百分比', '82.1', '%', '高', '40-75'),
    ('L2401001', 3, '红细胞计数', '4.6', '10^12/L', '', '4.3-5.8'),
    ('L2401001', 4, '血红蛋白', '138', 'g/L', '', '130-175'),
    ('L2401001', 5, '血小板计数', '210', '10^9/L', '', '125-350'),
    ('L2401002', 1, 'C反应蛋白', '35.2', 'mg/L', '高', '0-10'),
    ('L2406001', 1, '空腹血糖', '11.2', 'mmol/L', '高', '3.9-6.1'),
    ('L2406002', 1, '糖化血红蛋白', '8.6', '%', '高', '4.0-6.0'),
    ('L2406003', 1, '丙氨酸氨基转移酶', '25', 'U/L', '', '9-50'),
    ('L2406003', 2, '天门冬氨酸氨基转移酶', '22', 'U/L', '', '15-40'),
    ('L2406003', 3, '白蛋白', '38', 'g/L', '低', '40-55'),
    ('L2406003', 4, '总胆红素', '12.3', 'μmol/L', '', '0-21'),
    ('L2406101', 1, '白细胞计数', '9.8', '10^9/L', '', '3.5-9.5'),
    ('L2406101', 2, '淋巴细胞百分比', '52.4', '%', '高', '20-50'),
    ('L2406101', 3, '血红蛋白', '121', 'g/L', '', '115-150');

INSERT INTO exam_master (exam_id, patient_id, visit_id, visit_type, subject, request_time, request_doctor,
    report_time, report_doctor) VALUES
    ('E2401001', 'P001', '1', 'IP', '胸部CT平扫', '2024-01-10 11:00:00', '张医生', '2024-01-10 16:00:00', '孙影像'),
    ('E2406001', 'P001', '2', 'IP', '心电图', '2024-06-01 10:00:00', '张医生', '2024-06-01 10:20:00', '郑心电'),
    ('E2406002', 'P001', '2', 'IP', '腹部彩超', '2024-06-02 09:00:00', '张医生', '2024-06-02 10:30:00', '孙影像'),
    ('E2406003', 'P001', '2', 'IP', '眼底照相', '2024-06-04 09:00:00', '李医生', NULL, ''),
    ('E2406101', 'P002', '1', 'OP', '胸部正位片', '2024-06-03 10:50:00', '张医生', '2024-06-03 11:40:00', '孙影像');

INSERT INTO exam_report (exam_id, parameters, description, impression, recommendation) VALUES
    ('E2401001', '平扫，层厚5mm', '右肺下叶见片状高密度影，边界模糊，其内见支气管充气征；纵隔未见肿大淋巴结，双侧胸腔未见积液。',
     '右肺下叶肺炎。', '抗感染治疗后复查。'),
    ('E2406001', '12导联', '窦性心律，心率78次/分，PR间期0.16s，QRS时限0.08s，ST-T未见明显异常。', '正常心电图。', ''),
    ('E2406002', '腹部常规切面', '肝脏大小形态正常，实质回声稍增强、细密；胆囊、胰腺、脾脏未见明显异常。', '轻度脂肪肝。', '低脂饮食，定期复查。'),
    ('E2406101', '后前位', '双肺纹理稍增粗，未见实变影；心影大小形态正常；双膈面光整。', '双肺纹理增粗。', '');

INSERT INTO orders (patient_id, visit_id, order_no, order_sub_no, order_class, order_text, repeat_indicator,
    drug_billing_attr, dosage, dosage_units, administration, frequency, freq_detail, enter_time, stop_time,
    doctor, nurse, order_status) VALUES
    ('P001', '1', 1, 1, '护理', '二级护理', TRUE, '', '', '', '', '', '', '2024-01-10 10:00:00', '2024-01-20 10:00:00', '张医生', '陈护士', '3'),
    ('P001', '1', 2, 1, '药品', '头孢呋辛钠注射液', TRUE, '', '1.5', 'g', '静脉滴注', 'bid', '', '2024-01-10 10:00:00', '2024-01-20 10:00:00', '张医生', '陈护士', '3'),
    ('P001', '2', 1, 1, '护理', '一级护理', TRUE, '', '', '', '', '', '', '2024-06-01 08:30:00', NULL, '张医生', '陈护士', '2'),
    ('P001', '2', 2, 1, '膳食', '糖尿病饮食', TRUE, '', '', '', '', '', '', '2024-06-01 08:30:00', NULL, '张医生', '陈护士', '2'),
    ('P001', '2', 3, 1, '药品', '二甲双胍片', TRUE, '', '0.5', 'g', '口服', 'tid', '餐中服用', '2024-06-01 08:35:00', NULL, '张医生', '陈护士', '2'),
    ('P001', '2', 4, 1, '药品', '0.9%氯化钠注射液', TRUE, '', '250', 'ml', '静脉滴注', 'qd', '', '2024-06-01 08:40:00', NULL, '张医生', '陈护士', '2'),
    ('P001', '2', 4, 2, '药品', '胰岛素注射液', TRUE, '', '8', 'U', '静脉滴注', 'qd', '', '2024-06-01 08:40:00', NULL, '张医生', '陈护士', '2'),
    ('P001', '2', 5, 1, '检验', '指尖血糖监测', TRUE, '', '', '', '', 'qid', '三餐前及睡前', '2024-06-01 08:45:00', NULL, '张医生', '陈护士', '2'),
    ('P001', '2', 6, 1, '药品', '阿莫西林胶囊', FALSE, '自带', '0.5', 'g', '口服', 'once', '', '2024-06-01 09:00:00', NULL, '张医生', '陈护士', '4'),
    ('P001', '2', 7, 1, '药品', '格列美脲片', TRUE, '', '2', 'mg', '口服', 'qd', '早餐前', '2024-06-01 09:10:00', '2024-06-03 08:00:00', '张医生', '陈护士', '3'),
    ('P001', '2', 8, 1, '检查', '腹部彩超', FALSE, '', '', '', '', 'once', '', '2024-06-01 09:20:00', NULL, '张医生', '陈护士', '2');

INSERT INTO clinic_rx (presc_no, item_no, patient_id, presc_date, drug_name, drug_spec, amount, amount_units,
    dosage, dosage_units, administration, frequency, prescriber) VALUES
    ('R2405001', 1, 'P002', '2024-05-10 09:30:00', '布洛芬缓释胶囊', '0.3g*20粒', '0.3', 'g', '1', '盒', '口服', 'bid', '李医生'),
    ('R2406101', 1, 'P002', '2024-06-03 11:50:00', '阿莫西林胶囊', '0.25g*24粒', '0.5', 'g', '2', '盒', '口服', 'tid', '张医生'),
    ('R2406101', 2, 'P002', '2024-06-03 11:50:00', '复方甘草片', '100片', '3', '片', '1', '瓶', '口服', 'tid', '张医生');

INSERT INTO vital_signs (patient_id, visit_id, record_time, item_no, item_name, item_value, item_units) VALUES
    ('P001', '1', '2024-01-10 10:00:00', 1, '体温', '38.6', '℃'),
    ('P001', '1', '2024-01-10 10:00:00', 2, '脉搏', '96', '次/分'),
    ('P001', '1', '2024-01-10 10:00:00', 3, '呼吸', '22', '次/分'),
    ('P001', '2', '2024-06-01 08:30:00', 1, '体温', '36.8', '℃'),
    ('P001', '2', '2024-06-01 08:30:00', 2, '脉搏', '78', '次/分'),
    ('P001', '2', '2024-06-01 08:30:00', 3, '呼吸', '18', '次/分'),
    ('P001', '2', '2024-06-01 08:30:00', 4, '血压', '135/85', 'mmHg'),
    ('P001', '2', '2024-06-01 08:30:00', 5, '体重', '72', 'kg'),
    ('P001', '2', '2024-06-01 14:00:00', 1, '体温', '37.2', '℃'),
    ('P001', '2', '2024-06-01 14:00:00', 2, '脉搏', '80', '次/分'),
    ('P001', '2', '2024-06-02 08:00:00', 1, '体温', '36.6', '℃'),
    ('P001', '2', '2024-06-02 08:00:00', 2, '脉搏', '76', '次/分'),
    ('P001', '2', '2024-06-02 08:00:00', 3, '呼吸', '18', '次/分'),
    ('P001', '2', '2024-06-02 08:00:00', 4, '血压', '130/80', 'mmHg'),
    ('P001', '2', '2024-06-03 08:00:00', 1, '体温', '36.5', '℃'),
    ('P001', '2', '2024-06-03 08:00:00', 2, '脉搏', '74', '次/分'),
    ('P001', '2', '2024-06-03 08:00:00', 4, '血压', '128/78', 'mmHg');

INSERT INTO visit_complaints (patient_id, visit_id, visit_type, chief_complaint) VALUES
    ('P001', '1', 'IP', '咳嗽、咳痰伴发热3天。'),
    ('P001', '2', 'IP', '多饮、多尿3月，体重下降5公斤。'),
    ('P002', '1', 'OP', '咽痛、流涕2天。');

-- D001's import style of each kind.
INSERT INTO import_config (user_id, import_type, config_no, config_name, primary_format, second_format) VALUES
    ('D001', 'LAB', 1, '', '{检验时间}{检验主题}({检验标本})：{报告内容}', '{项目名称}{结果}{单位}{异常}、'),
    ('D001', 'EXAM', 1, '', '{检查时间}{检查主题}：{选中内容}', ''),
    ('D001', 'ORDER', 1, '', '{下达时间} {医嘱内容} {剂量}{单位} {途径} {频次}；', ''),
    ('D001', 'RX', 1, '', '{处方日期} {药品信息}({药品规格}) {剂量} {途径} {频次}；', ''),
    ('D001', 'VITAL', 1, '', '{记录日期} {时间点} {体征项目}{体征值}{单位}；', '');

-- Bound elements 姓名, 性别, 年龄 (at the visit) and 主诉 of the admission and first clinic records.
INSERT INTO element_bind_config (doc_type_id, bind_no, bind_element, bind_source, sql_condition)
SELECT t.doc_type_id, b.bind_no, b.bind_element, b.bind_source, b.sql_condition
FROM (VALUES ('IP_RYJL_01'), ('OP_MZBL_01')) AS t (doc_type_id),
    (VALUES
    (1, '姓名={0}|', 'SELECT patient_name FROM patients WHERE patient_id = @patient_id', 'PatientInfo.ID'),
    (2, '性别={0}|', 'SELECT gender FROM patients WHERE patient_id = @patient_id', 'PatientInfo.ID'),
    (3, '年龄={0}|', 'SELECT EXTRACT(YEAR FROM age(v.visit_time, p.birth_time))::int || ''岁'' FROM patients p'
        || ' JOIN visits v ON v.patient_id = p.patient_id'
        || ' WHERE p.patient_id = @patient_id AND v.visit_id = @visit_id AND v.visit_type = @visit_type',
        'PatientInfo.ID;VisitInfo.ID'),
    (4, '主诉={0}|', 'SELECT chief_complaint FROM visit_complaints'
        || ' WHERE patient_id = @patient_id AND visit_id = @visit_id AND visit_type = @visit_type',
        'PatientInfo.ID;VisitInfo.ID')) AS b (bind_no, bind_element, bind_source, sql_condition);
